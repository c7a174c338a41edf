/*
 * Info popup about the shard inventory. Create instantiates the prefab, and Start fills the title
 * and body text from two localization keys.
 */
using Game.Core;
using Game.Localization;
using Game.Mail;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class ShardsInfoPopup : Window
	{
		private const string PopupPrefabPath = "UI/Popups/Shards/ShardsInfoPopup";
		private const string InventoryTitleLocale = "shards/inventory_title";
		private const string InventoryContentsLocale = "shards/inventory_about";

		[SerializeField]
		private Text _titleText;
		
		[SerializeField]
		private Text _contentText;

		public static ShardsInfoPopup Create()
		{
			var popup = UIUtils.InstantinateElement(PopupPrefabPath);
			var popupComponent = popup.GetComponent<ShardsInfoPopup>();
			return popupComponent;
		}

		public override void Start()
		{
			base.Start();

			// Text is read through Localization each time Start runs.
			_titleText.text = Localization.GetText(InventoryTitleLocale);
			_contentText.text = Localization.GetText(InventoryContentsLocale);
		}
	}
}
