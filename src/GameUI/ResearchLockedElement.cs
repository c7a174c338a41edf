/*
 * Locked slot. Fill shows the level needed when levelAvailable is set, plus a one-based slot
 * number.
 */
using UnityEngine;
using UnityEngine.UI;
using BattleMechs.Client.Message;
using Game.Localization;

namespace GameUI
{
	public class ResearchLockedElement : ResearchElement
	{
		public Text lockedLevel;
		public Text slotNumber;

		public override void Fill(ResearchInfo research)
		{
			base.Fill(research);

			if(levelAvailable != -1)
			{
				lockedLevel.text = Localization.GetText("workshop.level.need", true);
				// The {0} placeholder in the localized text is replaced with the level.
				lockedLevel.text = lockedLevel.text.Replace("{0}", levelAvailable.ToString());

			}

			// researchId is zero-based, so slot 0 shows as 1.
			slotNumber.text = (parent.researchId + 1).ToString();
		}

		public override void OnClick()
		{
			base.OnClick();
		}
	}
}
