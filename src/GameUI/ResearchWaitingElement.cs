using UnityEngine;
using BattleMechs.Client.Message;
using Game.Localization;

namespace GameUI
{
	public class ResearchWaitingElement : ResearchElement
	{
		private float timeLeft;
		private float timeAll;

		/// <summary>
		/// Shows the reward and boost price of a queued research with no countdown; timeStatus is
		/// optional.
		/// </summary>
		public override void Fill(ResearchInfo research)
		{
			base.Fill(research);

			reward.text = research.rpReward.ToString();
			boostPrice.text = research.boostPriceSoft.ToString();

			if (timeStatus != null)
				timeStatus.text = Localization.GetText("workshop.research.wait");
		}

		/// <summary>
		/// Clicks on a waiting slot do nothing, and the click disabler is not notified.
		/// </summary>
		public override void OnClick()
		{
		}
	}
}
