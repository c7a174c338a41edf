/*
 * Open slot that only shows its one-based slot number; a click is just reported through the base
 * class.
 */
using UnityEngine;
using UnityEngine.UI;
using BattleMechs.Client.Message;

namespace GameUI
{
	public class ResearchOpenElement : ResearchElement
	{
		public Text slotNumber;

		public override void Fill(ResearchInfo research)
		{
			base.Fill(research);

			slotNumber.text = (parent.researchId + 1).ToString();
		}

		public override void OnClick()
		{
			base.OnClick();
		}
	}
}
