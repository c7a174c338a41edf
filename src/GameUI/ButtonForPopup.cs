/*
 * Presents one popup button: a label that can also run a countdown, an optional price panel with a
 * currency icon, a look chosen by decision, a click sound and a loading state. Set applies a
 * ButtonForPopupParameters in one pass. OnClickButton invokes whatever OnClick holds, and Start
 * raises OnStarted so an owner can react once the button is live. ToggleLoading hides the label
 * and price and disables the Button while loading.
 */
using Solvovel.App.Utils.Extensions;
using System;
using UnityEngine;
using UnityEngine.UI;
using Extensions = Scripts.Utils.Extensions;

namespace GameUI
{
	public class ButtonForPopup : MonoBehaviour
	{
		[HideInInspector]
		public Button button { get; private set; }
		
		public System.Action OnClick;
		public bool InheritContentSize;

		[SerializeField] private ChangeIconById _button;
		[SerializeField] private TimerUpgrade _text;

		[SerializeField] private GameObject _pricePanel;
		[SerializeField] private ChangeIconById _priceImage;
		[SerializeField] private Text _priceText;
		[SerializeField] private GameObject _loadingAnimationObject;

		[SerializeField] private SoundOnButtonClick _sound;

		public bool HasPrice { get; private set; }

        public void ForceHeight(float height)
        {
			// The fitter is switched off so it cannot override the forced height on its next
			// layout pass.
			ContentSizeFitter cached = button.GetComponent<ContentSizeFitter>();
			if (cached != null) {
				cached.enabled = false;
			}
            RectTransform rt = button.transform as RectTransform;
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }

		public void Awake()
		{
			// GetComponentInChildren also searches this GameObject, so the Button may sit on the
			// root or on any active child.
			button = gameObject.GetComponentInChildren<Button>();
		}

		public void Start()
		{
			if (OnStarted != null)
			{
				OnStarted.Invoke();
			}
		}

		public void OnClickButton()
		{
			if (OnClick != null)
				OnClick.Invoke();
		}

        public void Set(ButtonForPopupParameters parameters)
        {
			if (string.IsNullOrEmpty(parameters.Text)) {
				_text.TrySetActive(false);
			} else {
				_text.gameObject.SetActive(true);
				_text.SetTextAndStopCountdown(parameters.Text);
			}

            if (parameters.Price.IsValid && _priceText != null && _priceImage != null)
			{
				// A priced button keeps Blue but turns any other decision into Good.
				setButtonColor(parameters.Decision == ButtonDecisionColor.Blue ? parameters.Decision : ButtonDecisionColor.Good);
				// The currency icon id depends only on whether the price contains HARD currency.
				ChangeIconById.Change(parameters.Price.Has(Price.CurrencyType.HARD) ? "hc" : "sc", _priceImage.gameObject);
				_priceText.text = UIUtils.ToPriceViewString(parameters.Price, string.Empty);
				HasPrice = true;
				setActivePricePanel(true);
			}
			else
			{
				setButtonColor(parameters.Decision);
				HasPrice = false;
				setActivePricePanel(false);
			}

			// A null OnClick leaves the previous handler in place rather than clearing it.
			if (parameters.OnClick != null)
			{
				OnClick = parameters.OnClick;
			}

			if (_sound != null)
			{
				_sound.soundToPlay = parameters.Sound;
			}
			if (InheritContentSize) {
				// With InheritContentSize the layout min height copies the inner icon's sizeDelta
				// height, e.g. 96 for a rect 96 high.
				GetComponent<LayoutElement>().minHeight = _button.GetComponent<RectTransform>().sizeDelta.y;
			}
		}

		public void ToggleLoading(bool show)
		{
			// Without a loading object the call does nothing, and the button stays clickable.
			if (_loadingAnimationObject != null)
			{
				_loadingAnimationObject.SetActive(show);
				button.interactable = !show;
				// The price panel comes back only if the last Set showed a price.
				setActivePricePanel(HasPrice && !show);
				_text.gameObject.SetActive(!show);
			}
		}

		public void ShowLoading()
		{
			ToggleLoading(true);
		}

		public void HideLoading()
		{
			ToggleLoading(false);
		}

		public void SetTimer(float second, System.Action OnStop)
		{
			_text.gameObject.SetActive(true);
			_text.Show(second, OnStop, null, TimerBehaviour.Countdown, true);
		}

		public void SetPrice(int price)
		{
			// Zero or negative prices clear the label instead of showing 0.
			_priceText.text = price > 0 ? UIUtils.GetFormatedStringForBigValues(price) : string.Empty;
		}

		public void SetText(string value)
		{
			// Writes into the price label, not into the main text.
			_priceText.text = value;
		}

		public float GetTimer()
		{
			return _text.Seconds;
		}

		public void Reset()
		{
			_text.Reset();
		}

		private void setButtonColor(ButtonDecisionColor decision)
		{
			if (_button != null)
			{
				// The enum name is used as the icon id, e.g. "Neutral" for
				// ButtonDecisionColor.Neutral.
				ChangeIconById.Change(decision.ToString("G"), _button.gameObject);
			}
		}

		private void setActivePricePanel(bool activate)
		{
			if (_pricePanel == null) return;

			_pricePanel.SetActive(activate);
		}

		/// <summary>
		/// Raised from Start; BaseButtonsForPopup subscribes to it to schedule its height pass.
		/// </summary>
		public System.Action OnStarted;
	}
}
