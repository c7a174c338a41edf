/*
 * Cheats popup built on BaseCheatsPopup that holds match prefabs, a search field, a heading
 * button, a scroll view, a category root and a 5 by 3 grid size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.DebugUI
{
	public class CheatsPopup : BaseCheatsPopup
	{
		public Action<bool> showConsole;

		public GameObject matchPrefab;

		public GameObject singlePlayerPrefab;

		public GameObject botMatchPrefab;

		[SerializeField]
		private InputField findButton;

		[SerializeField]
		private DebugButton headingButton;

		[SerializeField]
		private ScrollRect scrollRect;

		public Transform CheatsCats;

		private readonly float GridColumns = 5f;

		private readonly float GridRows = 3f;

        /// <summary>
        /// Static, so every popup shares one map, and it outlives any single popup.
        /// </summary>
        public static Dictionary<string, string> botNickNameOverride = new Dictionary<string, string>();
	}
}
