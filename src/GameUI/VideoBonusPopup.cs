/*
 * Shows the popup that offers a larger post-battle reward for watching a video ad. Create
 * instantiates the prefab, fills in the soft-currency, experience and percentage texts, and stores
 * the callback that the button later triggers.
 */
using System;

using Game.Localization;
using static Scripts.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class VideoBonusPopup : Window
	{
		private const string PrefabPath = "UI/Popups/VideoBonusPopup";

		[SerializeField]
		private Text _softCount;

		[SerializeField]
		private Text _experienceCount;

		[SerializeField]
		private Text _description;

		private Action<VideoAdInGame> _onClick;

		private const string DescriptionTag = "videoad/your_reward_text";

		public static VideoBonusPopup Create(int soft, int experience, int percentage, Action<VideoAdInGame> onClick)
		{
			var result = UIUtils.InstantinateElement(PrefabPath).GetComponent<VideoBonusPopup>();
			
			result.SetNumbers(soft, experience, percentage);
			result._onClick = onClick;
			
			return result;
		}

		public void OnButtonClick()
		{
			Close();
			// The popup closes before the callback runs. The callback always receives the
			// PostcombatPopupIncreaseReward placement, whatever values the popup was created with.
			_onClick.SafeInvoke(VideoAdInGame.PostcombatPopupIncreaseReward);
		}
		
		private void SetNumbers(int soft, int experience, int percentage)
		{
			_experienceCount.text = experience.ToString();
			_softCount.text = soft.ToString();
			_description.text = Localization.GetFormattedText(DescriptionTag, percentage);
		}
	}
}
