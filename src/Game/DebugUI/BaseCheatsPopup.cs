/*
 * Base component for cheat popups. It holds a content transform, a status text, a close event and
 * the paths of the cheat control prefabs. Close does nothing at this level; derived popups can
 * override it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.DebugUI
{
	public class BaseCheatsPopup : MonoBehaviour
	{
		private const string CheatButtonPath = "UI/Popups/CheatsButton";

		private const string CheatTogglePath = "UI/Popups/CheatsToggle";

		private const string CheatValueButtonPath = "UI/Popups/CheatsNumberSetup";

		private const string CheatSimpleValueButtonPath = "UI/Popups/CheatsSimpleNumberSetup";

		private const string CheatEditValueButtonPath = "UI/Popups/CheatsEditValue";

		private const string CheatAutoEditValueButtonPath = "UI/Popups/CheatsAutoEditValue";

		private const string CheatInputValueButtonPath = "UI/Popups/CheatsInputValue";

		private const string CheatScrollValueButtonPath = "UI/Popups/CheatsScrollValue";

		public Transform Content;

		public Text statusLine;

		public event Action OnClose;

		public virtual void Close()
		{
		}
	}
}
