/*
 * Lets the player pick a screen resolution and fullscreen or windowed mode from the modes the
 * display reports. Create captures the current screen as the original, then builds one toggle per
 * distinct width and height. Toggle callbacks update the selection, and CycleUi enables the select
 * button only for a real change. ScreenPreferencesRevertContext applies and confirms the change,
 * and CheckResolutionDisaster recovers from a change left unconfirmed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class ScreenPreferencesPopup : Window
	{
		[Header("Common")]
		[SerializeField] private Button _selectBtn;

		[Header("Resolution Selector")]
		[SerializeField] private RectTransform _contentResolution;

		[SerializeField] private ToggleGroup _togglesResolution;

		[SerializeField] private Toggle _fullscreenToggle;
		[SerializeField] private Toggle _windowedToggle;

		[SerializeField] private Text _currentResolutionText;

		private Resolution _selectedResolution;
		private Resolution _originalResolution;
		private bool _originalFullscreen;

		/// <summary>
		/// Must match the literal key that ScreenPreferencesRevertContext sets before applying a
		/// change and clears on confirm or revert.
		/// </summary>
		public const string _prefKey_ResolutionUnconfirmed = "ScreenSettingsUnconfirmed";

		public static ScreenPreferencesPopup Create()
		{
			var popup = UIUtils.InstantinateElement("UI/Popups/PCVersion/ScreenPreferencesPopup").GetComponent<ScreenPreferencesPopup>();
			popup.UpdateOriginalRes();
			popup.RefresResolutionList();

			return popup;
		}

		public static void CheckResolutionDisaster()
		{
			// The key is still present when a change was applied but neither confirmed nor
			// reverted. In that case a fixed 1024x768 window is forced and the key removed.
			if (!PlayerPrefs.HasKey(_prefKey_ResolutionUnconfirmed))
				return;

			Screen.SetResolution(1024, 768, false);

			PlayerPrefs.DeleteKey(_prefKey_ResolutionUnconfirmed);
			PlayerPrefs.Save();
		}

		public override void OnShow()
		{
			CycleUi();
		}

		void UpdateOriginalRes()
		{
			var origFullscreen = Screen.fullScreen;

			_originalResolution = new Resolution();
			// Width and height come from the window size, while the refresh rate comes from
			// Screen.currentResolution.
			_originalResolution.width = Screen.width;
			_originalResolution.height = Screen.height;
			_originalResolution.refreshRate = Screen.currentResolution.refreshRate;
			_originalFullscreen = origFullscreen;

			_selectedResolution = _originalResolution;

			_selectBtn.interactable = _togglesResolution.AnyTogglesOn();
			_fullscreenToggle.isOn = _originalFullscreen;
			_windowedToggle.isOn = !_originalFullscreen;
		}

		public void CycleUi()
		{
			_currentResolutionText.text = string.Format("{0} x {1}", _originalResolution.width, _originalResolution.height);

			// ResEqual ignores refresh rate, so a selection that differs only in refresh rate
			// counts as no change.
			bool resSame = ResEqual(_originalResolution, _selectedResolution) && _originalFullscreen == _fullscreenToggle.isOn;
			_selectBtn.interactable = _togglesResolution.AnyTogglesOn() && !resSame;
		}

		public void OnSelectClick()
		{
			bool isFullscreen = _fullscreenToggle.isOn;

			Close();

			// The fullscreen flag was read before Close; if size and mode are unchanged, the popup
			// just closes.
			bool resSame = ResEqual(_originalResolution, _selectedResolution) && _originalFullscreen == isFullscreen;
			if (resSame)
			{
				return;
			}

			ScreenPreferencesRevertContext.ChangeResolution(_selectedResolution, isFullscreen, _originalResolution, _originalFullscreen);
		}

		void ClearResolutionList()
		{
			_contentResolution.sizeDelta = Vector2.zero;

			foreach (RectTransform tr in _contentResolution)
				Destroy(tr.gameObject);
		}

		static bool ResEqual(Resolution res1, Resolution res2)
		{
			return ((res1.width == res2.width) && (res1.height == res2.height));
		}

		void RefresResolutionList()
		{
			ClearResolutionList();
			// The copy is sorted by width, then height, then refresh rate, so modes of the same
			// size sit together with the lowest refresh rate first.
			var resolutions = (Resolution[])Screen.resolutions.Clone();

			Array.Sort(resolutions, (Resolution a, Resolution b) =>
			{
				if (a.width != b.width)
					return a.width - b.width;
				if (a.height != b.height)
					return a.height - b.height;
				return a.refreshRate - b.refreshRate;
			});

			int prevInd = -1;
			for (var i = 0; i < resolutions.Length; ++i)
			{
				// prevInd points at the last added entry, so 1920x1080 at 60 and 144 Hz yield one
				// item carrying the 60 Hz mode.
				if (prevInd >= 0 && ResEqual(resolutions[prevInd], resolutions[i]))
					continue;

				// Modes narrower than 960 or shorter than 600 are left out, e.g. 800x600 and
				// 1024x576.
				if (resolutions[i].width < 960 || resolutions[i].height < 600)
					continue;

				// The entry matching the original size starts switched on.
				bool isOriginal = ResEqual(resolutions[i], _originalResolution);
				var el = ResolutionListElement.Create(resolutions[i], _togglesResolution, isOriginal, OnResolutionToggleValueChanged);
				el.GetComponent<RectTransform>().SetParent(_contentResolution, false);

				prevInd = i;
			}
		}

		void OnResolutionToggleValueChanged(Resolution res, bool state)
		{
			_selectedResolution = res;
			CycleUi();
		}
	}
}
