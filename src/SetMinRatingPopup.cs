/*
 * A clan window for editing the minimum rating a candidate needs to join. Create fills the field
 * with the current value. OnEndEdit normalises what the player types. OK sends a change request
 * only if the value differs, and on success shows a confirmation popup before closing.
 */
using BattleMechs.Client.Api;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Message;

using Game.Core;
using Game.Localization;

using GameUI;

using UnityEngine;
using UnityEngine.UI;

public class SetMinRatingPopup : GameUI.Window
{
	[SerializeField]
	private InputField _ratingInput;

	private int _newMinRating;
	private int _oldMinRating;
	private const string PrefabPath = "UI/Popups/SetMinRatingPopup";
	private ChangeClanPropertiesCommand _clanProperties;

	private const string FailedChanging = "clan/rating_change_error";

	public static SetMinRatingPopup Create(ChangeClanPropertiesCommand clanProperties, int oldMinRating)
	{
		SetMinRatingPopup setMinRatingPopup = UIUtils.InstantinateElement(PrefabPath).GetComponent<SetMinRatingPopup>();
		setMinRatingPopup._clanProperties = clanProperties;
		// Both values start equal, so pressing OK without an edit just closes the window.
		setMinRatingPopup._newMinRating = oldMinRating;
		setMinRatingPopup._oldMinRating = oldMinRating;
		setMinRatingPopup._ratingInput.text = oldMinRating.ToString();
		return setMinRatingPopup;
	}

	public void OnEndEdit()
	{
		// Unparsable input keeps the previous value and restores the field text to it.
		// Negative values are clamped to 0, so "-50" becomes "0".
		int parsedRating;
		if (int.TryParse(_ratingInput.text, out parsedRating))
		{
			_newMinRating = parsedRating;
			if (_newMinRating < 0)
			{
				_newMinRating = 0;
			}
		}
		_ratingInput.text = _newMinRating.ToString();
	}

	public override void OnOKButtonClick()
	{
		// _newMinRating changes only in OnEndEdit, so the comparison uses the last committed edit.
		if (_newMinRating != _oldMinRating)
		{
			MenuContext.CoreGameUI.ShowLoadingSplash();
			_clanProperties.NewCandidateMinimalRating = (IntProperty)_newMinRating;
			// A loading splash covers the screen while the request runs, and each callback hides
			// it again.
			MenuContext.ClanController.MyClanInstance.ChangeClanProperties(_clanProperties, OnChangePropertiesSuccess, OnChangePropertiesFailed, false);
		}
		else
		{
			base.OnOKButtonClick();
		}
	}

	private void OnChangePropertiesSuccess()
	{
		MenuContext.CoreGameUI.HideLoadingSplash();
		// The field already holds the normalised number from OnEndEdit, so the popup shows, for
		// example, "0" rather than "-50".
		MinRatingChangedPopup.Create(_ratingInput.text);
		base.OnOKButtonClick();
	}

	private void OnChangePropertiesFailed(int status, ResponseError code, BattleMechs.Client.Message.ErrorMessage message)
	{
		// The window stays open after a failure, so the player can retry or cancel.
		ClanErrorPopup.Create(Localization.Localize(FailedChanging, false));
		MenuContext.CoreGameUI.HideLoadingSplash();
	}
}
