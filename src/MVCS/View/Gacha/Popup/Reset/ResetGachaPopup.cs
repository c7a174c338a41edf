/*
 * Popup view for resetting a gacha container. It is instantiated from a prefab resource, and each
 * property resolves its child widget by path string on every access. The caller sets the localized
 * texts and the price. When a reset request begins, the caller calls StartWaiting, which shows an
 * input blocker and puts the reset button into its wait state. The blocker is hidden on
 * registration so the popup starts interactive.
 */
namespace MVCS.View.Gacha.Popup.Reset
{
	using GameUI;
	using Solvovel.App.Components.Links.Common;
	using Solvovel.App.Utils.Extensions;
	using BattleMechs.Client.Message;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	public class ResetGachaPopup : WindowView
	{
		public UnityEvent OnClose
		{
			get { return _.GetComponent<Button>("#closeButton").onClick; }
		}

		public UnityEvent OnReset
		{
			get { return ResetButton.OnClick; }
		}

		private CurrencyItemRenderer PriceView
		{
			get { return _.RequireLinks<CurrencyItemRenderer>("#refreshButton#buttonContent"); }
		}

		private WaitButtonLinks ResetButton
		{
			get { return _.RequireLinks<WaitButtonLinks>("#refreshButton"); }
		}

		private GameObject InteractionBlocker
		{
			get { return _.GetGameObject("#interactionBlocker");  }
		}

		private Text Title
		{
			get { return _.GetComponent<Text>("#title"); }
		}

		private Text Description
		{
			get { return _.GetComponent<Text>("#description"); }
		}

		public static ResetGachaPopup Create()
		{
			var popup = UIUtils.InstantinateElement("UI/Popups/Gacha/RefreshGachaPopup");
			return popup.GetComponent<ResetGachaPopup>();
		}

		public ResetGachaPopup SetupLocalizations(string title, string description, string buttonLabel)
		{
			Title.text = title;
			Description.text = description;
			ResetButton.Label.text = buttonLabel;
			// Returns itself so setup calls can chain directly after Create.
			return this;
		}

		protected override void OnRegister()
		{
			base.OnRegister();

			InteractionBlocker.TrySetActive(false);
		}

		public void SetPrice(IdWithLong resetPrice)
		{
			PriceView.SetData(resetPrice);
		}

		public void StartWaiting()
		{
			InteractionBlocker.TrySetActive(true);
			ResetButton.SetWaitState(true);
		}
	}
}
