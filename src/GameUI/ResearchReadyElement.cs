/*
 * Finished-research slot. Fill shows the reward. A click, when ClickDisabler allows it, runs the
 * screen part's fade with this slot's id and absorbs the research when the callback fires.
 */
using UnityEngine;
using UnityEngine.UI;
using BattleMechs.Client.Message;

namespace GameUI
{
	public class ResearchReadyElement : ResearchElement
	{
		public Image rpImage;

		public override void Fill(ResearchInfo research)
		{
			base.Fill(research);

			reward.text = research.rpReward.ToString();
		}

		public void Reset()
		{
			// Returns the icon and the reward text to full alpha, and the icon to unit scale.
			rpImage.color = new Color(rpImage.color.r, rpImage.color.g, rpImage.color.b, 1);
			rpImage.rectTransform.localScale = new Vector3(1, 1, 1);

			reward.color = new Color(reward.color.r, reward.color.g, reward.color.b, 1);
		}

		public override void OnClick()
		{
			base.OnClick();

			if (ClickDisabler.instance.taps == 0 && ClickDisabler.instance.dataReceived)
			{
				ClickDisabler.instance.dataReceived = false;
				screenPart.FadeReady((int)researchInfo.id, reward, rpImage, parent.researchId, (int)researchInfo.rpReward, 0, delegate (int action)
				{
					screenPart.OnAbsorbResearch();
				} );
			}
		}

	}
}
