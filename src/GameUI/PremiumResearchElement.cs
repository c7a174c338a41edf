/*
 * Component that declares private state for a premium research offer: time remaining, boost and
 * hard price arrays, the current boost id, a priority and the research screen part.
 */
using Game.Core;
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class PremiumResearchElement : MonoBehaviour
	{
		private float timeRemaining;

		private int[] RPBoost;

		private int[] hardPrice;

		private int currentBoostId;

		private int priority;

		private LaboratoryResearchUIScreenPart _researchController;

		public PremiumResearchElement()
		{
		}

		public void SetParams()
		{
		}

		public void OnClick()
		{
		}
	}
}
