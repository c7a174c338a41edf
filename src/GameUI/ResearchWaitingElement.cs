/*
 * Queued research slot. Fill shows the reward, the soft boost price and a waiting label. OnClick
 * boosts it through the screen part with an extra true argument.
 */
using UnityEngine;
using BattleMechs.Client.Message;
using Game.Localization;

namespace GameUI
{
	public class ResearchWaitingElement : ResearchElement
	{
		private float timeLeft;
		private float timeAll;

		public override void Fill(ResearchInfo research)
		{
			base.Fill(research);

			reward.text = research.rpReward.ToString();
			boostPrice.text = research.boostPriceSoft.ToString();

			// timeStatus may be left unassigned on this slot.
			if (timeStatus != null)
				timeStatus.text = Localization.GetText("workshop.research.wait");
		}

		/// <summary>
		/// Boosts the queued research, as the in-progress slot does.
		/// </summary>
		public override void OnClick()
		{
			base.OnClick();
			screenPart.OnBoost(researchInfo, parent.researchId, (int)researchInfo.boostPriceSoft, 0, (int)researchInfo.rpReward, true);
		}
	}
}
