/*
 * Applies a chosen resolution and gives the player 15 seconds to keep it, falling back to the
 * previous one otherwise. ChangeResolution stores both settings in a new context and runs
 * ShowConfirmPopupWithTimer on the shared coroutine runner. OK and Cancel both stop that
 * coroutine, and Cancel also reverts. If the countdown runs out, the coroutine reverts and closes
 * the popup. The ScreenSettingsUnconfirmed preference stays set while a change is pending, so
 * CheckResolutionDisaster can undo it later.
 */
using System.Collections;
using Game.Core;
using Game.Localization;
using UnityEngine;

namespace GameUI
{
	internal class ScreenPreferencesRevertContext
	{
		Coroutine _revertCoroutine;
		Resolution _selectedResolution;
		bool _selectedFullscreen;
		Resolution _originalResolution;
		bool _originalFullscreen;


		public static void ChangeResolution(Resolution sel, bool selFullscreen, Resolution original, bool origFullscreen)
		{
			var ctx = new ScreenPreferencesRevertContext();
			ctx._selectedResolution = sel;
			ctx._selectedFullscreen = selFullscreen;
			ctx._originalResolution = original;
			ctx._originalFullscreen = origFullscreen;
			ctx.Start();
		}

		void Start()
		{
			_revertCoroutine = ApplicationContext.CoroutineRunner.Start(ShowConfirmPopupWithTimer());
		}

		void Stop()
		{
			// Stopping the coroutine is what keeps the countdown from reverting after OK.
			if (_revertCoroutine != null)
				ApplicationContext.CoroutineRunner.Stop(_revertCoroutine);
		}

		void Revert()
		{
			Screen.SetResolution(_originalResolution.width, _originalResolution.height, _originalFullscreen);

			PlayerPrefs.DeleteKey("ScreenSettingsUnconfirmed");
			PlayerPrefs.Save();
		}

		IEnumerator ShowConfirmPopupWithTimer()
		{
			// The flag is saved before the new mode is applied, so a pending change is already
			// marked on disk if the app stops during the countdown.
			PlayerPrefs.SetInt("ScreenSettingsUnconfirmed", 1);
			PlayerPrefs.Save();
			Screen.SetResolution(_selectedResolution.width, _selectedResolution.height, _selectedFullscreen);

			yield return null; // need delay for popup creation, else not all text will be updated.

			System.Action onOkClick = () =>
			{
				AnalyticsUtils.TrackResolutionChange(_selectedResolution, _selectedFullscreen, _originalResolution, _originalFullscreen);

				PlayerPrefs.DeleteKey("ScreenSettingsUnconfirmed");
				PlayerPrefs.Save();
				Stop();
			};
			System.Action onCancelClick = () =>
			{
				Stop();
				Revert();
			};

			string infoText = Localization.GetText("pcsettings/change_resolution_countdown", false);

			var parameters = new UniversalPopupParameters
			{
				CaptionText = Localization.GetText("pcsettings/change_resolution", false),
				MainText = string.Empty,
				HideButton = false,
				DialogType = UniversalPopupParameters.PopupType.DialogWithUnclickableBg,
				HideAfterAnyButtonClick = true,
				Buttons = new[]
							{
								new ButtonForPopupParameters()
								{
									Text = Localization.GetText("OK"),
									Decision = ButtonDecisionColor.Good,
									OnClick = onOkClick,
									Sound = UISounds.Click
								},
								new ButtonForPopupParameters()
								{
									Text = Localization.GetText("CANCEL"),
									PropagateBehaviorOnHideClick = true,
									OnClick = onCancelClick,
									Sound = UISounds.Cancel
								}
							}
			};

			var popup = UniversalPopup.Create(parameters);

			// Shows 15 down to 1, one second each; after the fifteenth wait the loop ends and the
			// original settings return.
			int secondsLeft = 15;
			do
			{
				popup.InfoText = string.Format(infoText, secondsLeft); 

				yield return new WaitForSeconds(1.0f);
				secondsLeft--;
			}
			while (secondsLeft > 0);

			Revert();
			popup.Close();
		}
	}
}
