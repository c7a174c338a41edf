/*
 * Laboratory slot where research can be started. Fill treats a null research as the max state and
 * shows the first premium offer from lab state. Otherwise it shows the research's reward and its
 * soft price, or its hard price for premium slots. Both branches start a countdown to the next lab
 * day. Update runs that countdown only for premium slots and asks the screen part to refresh lab
 * state once it passes zero. OnClick starts a simple research or runs the premium fade-then-add
 * flow, gated by ClickDisabler.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Core;
using Game.Localization;

namespace GameUI
{
	public class ResearchAvailableElement : ResearchElement
	{
		public GameObject boost;
		public GameObject maxBoost;
		public Image rpImage;
		public GameObject animation;
		public GameObject freeText;
		public GameObject hint;

		private bool isMax = false;
		private float timeLeft;
		private float timeAll;
		private bool isTicking;

		public override void Fill(BattleMechs.Client.Message.ResearchInfo research)
		{
			base.Fill(research);

			if(research == null)
			{
				isMax = true;
				maxBoost.SetActive(true);

				reward.text = MenuContext.LaboratoryService.laboratoryState.firstPremiumRpReward.ToString();
				startPrice.text = MenuContext.LaboratoryService.laboratoryState.firstPremiumHardPrice.ToString();

				isTicking = true;
				// toNextDay is divided by 1000, so it is treated as milliseconds and timeLeft is
				// held in seconds.
				timeLeft = MenuContext.LaboratoryService.laboratoryState.toNextDay / 1000f;

				animation.SetActive(false);
				freeText.SetActive(true);
				boost.SetActive(false);
			}
			else
			{
				isMax = false;
				isTicking = true;
				timeLeft = MenuContext.LaboratoryService.laboratoryState.toNextDay / 1000f;

				if (animation != null)
				{
					animation.SetActive(true);
				}

				if (maxBoost != null)
					maxBoost.SetActive(false);

				if (boost != null)
					boost.SetActive(true);

				if (reward != null)
				{
					reward.text = research.rpReward.ToString();
				}

				if (!isPremium && startPrice != null)
				{
					startPrice.text = research.softPrice.ToString();
				}
				else if (startPrice != null)
				{
					startPrice.text = research.hardPrice.ToString();

					// A zero hard price shows the free label instead of the boost icon.
					freeText.SetActive(research.hardPrice == 0);
					boost.SetActive(research.hardPrice != 0);
				}
			}
		}

		public void Reset()
		{
			rpImage.color = new Color(rpImage.color.r, rpImage.color.g, rpImage.color.b, 1);
			rpImage.rectTransform.localScale = new Vector3(1, 1, 1);

			reward.color = new Color(reward.color.r, reward.color.g, reward.color.b, 1);
		}

		public override void OnClick()
		{
			base.OnClick();
			// Nothing happens in the max state, while a tap is still being counted, or before the
			// previous response has arrived.
			if (!isMax && ClickDisabler.instance.taps == 0 && ClickDisabler.instance.dataReceived)
			{
				if (!isPremium)
				{
					screenPart.OnAddSimple(researchInfo, parent.researchId, (int)researchInfo.softPrice);
				}
				else
				{
					// dataReceived is cleared before the request so that further taps are ignored
					// until it is set again.
					ClickDisabler.instance.dataReceived = false;
					screenPart.FadeReady((int)researchInfo.id, reward, rpImage, -1, (int)researchInfo.rpReward, (int)researchInfo.hardPrice, delegate (int action)
					{
						screenPart.OnAddPremium(researchInfo, 0, (int)researchInfo.hardPrice, -(int)researchInfo.rpReward);
					} );
				}
			}
		}

		private void ParseTime()
		{
			if (timeStatus != null)
			{
				// The seconds are split into hours, minutes and seconds; 3725 gives 1, 2 and 5.
				// Hours are shown with minutes, under an hour minutes with seconds, and under a
				// minute seconds alone.
				int hours = (int)(timeLeft / 3600);
				int minutes = (int)((timeLeft / 60) % 60);
				int seconds = (int)(timeLeft % 60);

				timeStatus.text = Localization.GetText("workshop.optimal.trade") + "\n ";
				if (hours > 0)
				{
					timeStatus.text += string.Format("{0} {1} {2} {3}", 
						hours, Localization.GetText("hours"), 
						minutes, Localization.GetText("minutes"));
				}
				else if(minutes >= 1)
				{
					timeStatus.text += string.Format("{0} {1} {2} {3}",
						minutes, Localization.GetText("minutes"),
						seconds, Localization.GetText("seconds"));
				}
				else
				{
					timeStatus.text += string.Format("{0} {1}", 
						seconds, Localization.GetText("seconds"));
				}
			}
		}

		void Update()
		{
			if (isPremium && isTicking)
			{
				timeLeft -= Time.deltaTime;

				if (timeLeft < 0)
				{
					screenPart.RefreshLabState();
				}

				ParseTime();
			}
		}
	}
}
