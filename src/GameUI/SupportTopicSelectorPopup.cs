/*
 * Shows a button for each support topic configured on the prefab, titled with the topic's
 * localized text. Clicking a button passes a copy of that topic to the callback given to Create
 * and then closes the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class SupportTopicSelectorPopup : Window
	{
		private Action<SupportTopics> _onTopicSelected;
		[SerializeField]
		private Text _captionText;
		[SerializeField]
		private Transform _verticalContainer;
		public GridButtonsForPopup buttons;
		[SerializeField]
		private SupportTopics[] _topics;

		private string _selectedTopic;

		public static SupportTopicSelectorPopup Create(Action<SupportTopics> onSelection)
		{
			SupportTopicSelectorPopup toReturn = UIUtils.InstantinateElement("UI/Popups/SupportTopicSelectorPopup").GetComponent<SupportTopicSelectorPopup>();
			toReturn._onTopicSelected = onSelection;
			return toReturn;
		}

		public override void Start()
		{
			base.Start();

			foreach (var supportTopic in _topics)
			{
				var title = Game.Localization.Localization.GetText(supportTopic.Topic);
				// A new object is made on each iteration so every click lambda captures its own
				// topic copy rather than the shared array element.
				var tmpTopic = new SupportTopics()
				{
					Topic = supportTopic.Topic,
					Payload = supportTopic.Payload
				};
				buttons.AddButton(new ButtonForPopupParameters
				                                       {
				                                       	Text = title,
				                                       	OnClick = () =>
				                                       	          {
																		 // Invoke has no null check, so Create must receive a
																		 // non-null callback.
																		 _onTopicSelected.Invoke(tmpTopic);
				                                       	             	Close();
				                                       	          }
				                                       });
			}
		}
	}
}
