/*
 * Slot for research under way. Fill shows the reward and soft boost price and starts a countdown
 * from the remaining time. Update advances the progress bar; at zero it shows a waiting text, asks
 * once for a lab refresh and stops.
 */
using BattleMechs.Client.Message;
using Game.Localization;
using UnityEngine;

namespace GameUI
{
	public class ResearchInprogressElement : ResearchElement
	{
		private float timeLeft;
		private float timeAll;
		private bool isTicking;
		private const string _loadTag = "waiting...";

		public override void Fill(ResearchInfo research)
		{
			base.Fill(research);

			reward.text = research.rpReward.ToString();
			boostPrice.text = research.boostPriceSoft.ToString();

			isTicking = true;
			timeAll = research.duration / 1000f;
			timeLeft = research.remainingTime / 1000f;
		}

		public override void OnClick()
		{
			base.OnClick();
			screenPart.OnBoost(researchInfo, parent.researchId, (int)researchInfo.boostPriceSoft, 0, (int)researchInfo.rpReward);
		}

		void Update()
		{
			if (isTicking)
			{
				timeLeft -= Time.deltaTime;

				if (timeLeft <= 0)
				{
					timeStatus.text = Localization.GetText(_loadTag);
					screenPart.RefreshLabState();
					isTicking = false;
					return;
				}

				// The fill is the elapsed share of the total time. With 30 of 120 seconds left, 1
				// - 30/120 gives 0.75.
				progressBar.fillAmount = 1 - timeLeft / timeAll;

				timeStatus.text = UIUtils.GetStringForSeconds(timeLeft);
			}
		}
	}
}
