/*
 * Input field for a clan name or abbreviation, chosen by _type, that validates its value when
 * editing ends. Local checks run first: empty, whitespace only, unchanged from the initial value,
 * and shorter than the minimum length in the clan settings. Only after these pass is a server
 * request made, and its result maps to valid, non-unique, forbidden or a generic error. Every
 * outcome goes through the ShowX overrides, which set State. The holder of the pending request is
 * released before each new validation and on destroy.
 */
using System;
using Game.Core;
using Game.Localization;
using UnityEngine.UI;
using UnityEngine;
using BattleMechs.Client.Api.V1.Clans;

public class ClanPropertiesInputField : SingleLineInputField
{
    /// <summary>
    /// Starts with an empty handler, so it can be invoked without a null check.
    /// </summary>
    public event Action OnStateChanged = delegate { };

    private Holder _validationHolder;
    private ClanPropsFieldState _state = ClanPropsFieldState.Invalid;
    private string _initValue;

    [SerializeField]
    private Text _tooltip;
    [SerializeField]
    private ClanPropertyType _type;

    private const string _nameTooShortTag = "clan/error_name_too_short";
    private const string _nonUniqueAbbrTag = "clan/error_tag_taken";
    private const string _nonUniqueNameTag = "clan/error_name_taken";
    private const string _forbiddenTag = "clan/error_tag_forbidden";
    private const string _forbiddenNameTag = "clan/error_name_forbidden";
    private const string _emptyTagTag = "clan/error_no_tag";

    private enum ClanPropertyType
    {
        Abbr,
        Name
    }

    /// <summary>
    /// The setter raises OnStateChanged only when the new state differs from the current one.
    /// </summary>
    public ClanPropsFieldState State {
        get {
            return _state;
        }

        private set {
            if (_state == value) {
                return;
            }
            _state = value;
            OnStateChanged();
        }
    }

    public bool IsUnchanged()
    {
        return _state == ClanPropsFieldState.Unchanged;
    }

    /// <summary>
    /// An untouched field counts as valid, just like one approved by the server.
    /// </summary>
    public bool IsValid()
    {
        return IsUnchanged() || _state == ClanPropsFieldState.Valid;
    }

    public override void ShowDefault()
    {
        SetActiveTooltip(true);
        // State changes before the base call, so OnStateChanged listeners run before the base
        // class updates the field.
        State = ClanPropsFieldState.Unchanged;
        base.ShowDefault();
    }

    public override void ShowValid()
    {
        SetActiveTooltip(true);
        State = ClanPropsFieldState.Valid;
        base.ShowValid();
    }

    public override void ShowError()
    {
        // The tooltip is hidden while an error is shown and comes back in the default and valid
        // states.
        SetActiveTooltip(false);
        State = ClanPropsFieldState.Invalid;
        base.ShowError();
    }

    private void SetActiveTooltip(bool activate)
    {
        if (_tooltip != null) {
            _tooltip.gameObject.SetActive(activate);
        }
    }

    private void OnDestroy()
    {
        Holder.SafeRelease(ref _validationHolder);
    }

    public override void EndEdit()
    {
        ValidateValue();
        base.EndEdit();
    }

    public void InitField(string text, ClanPropsFieldState state, int characterLimit)
    {
        SetText(text);
        // _initValue is kept from the first InitField call that gives a non-empty text, so later
        // calls keep the original as the reference for the unchanged state.
        if (string.IsNullOrEmpty(_initValue)) {
            _initValue = text;
        }
        InputText.characterLimit = characterLimit;
        // Assigned to the field directly, so initializing does not raise OnStateChanged.
        _state = state; 
    }

    private void ValidateValue()
    {
        Holder.SafeRelease(ref _validationHolder);
        // Empty input reports the no-tag message for an abbreviation and the too-short message for
        // a name.
        if (string.IsNullOrEmpty(GetValue())) {
            ShowError(Localization.GetFormattedText((_type == ClanPropertyType.Abbr) ? _emptyTagTag : _nameTooShortTag));
            return;
        }

        // Whitespace-only input is rejected as forbidden before anything is sent.
        if (GetValue().Trim().Length == 0) {
            ShowError(Localization.GetFormattedText((_type == ClanPropertyType.Abbr) ? _forbiddenTag : _forbiddenNameTag));
            return;
        }

        InputText.text = UIUtils.ToSigleSpace(GetValue());

        // with previous version save normalized name (with one space symbols only)
        if (GetText().Equals(_initValue)) {
            // Editing back to the starting value counts as unchanged, not valid, and needs no
            // server check.
            ShowDefault();
            return;
        }

        var minLength = (_type == ClanPropertyType.Abbr)
            ? ClanController.ClanSettings.Validation.Abbreviation.MinLength
            : ClanController.ClanSettings.Validation.Name.MinLength;
        // For example, a 2-character value with a minimum of 3 fails here, and the message is
        // formatted with 3.
        if (GetValue().Length < minLength) {
            ShowError(Localization.GetFormattedText(_nameTooShortTag, minLength));
            return;
        }

        // Only the property being edited is filled in the request; the other property and the
        // third argument are sent empty.
        State = ClanPropsFieldState.Validation;
        var abbr = (_type == ClanPropertyType.Abbr) ? GetValue() : string.Empty;
        var name = _type == ClanPropertyType.Name ? GetValue() : string.Empty;
        _validationHolder = MenuContext.ClanController.ValidateClanProperties(abbr, name, string.Empty, OnValidationFinished, HandleValidationError);
    }

    private void OnValidationFinished(ValidateClanPropertiesResponse res)
    {
        // Only the result for this field's own property is read from the shared response.
        ClanValidationResult validationResult = (_type == ClanPropertyType.Abbr) ? res.AbbreviationValidationResult : res.NameValidationResult;
        switch (validationResult)
        {
        case ClanValidationResult.Valid:
            ShowValid();
            return;
        case ClanValidationResult.NonUnique:
            ShowError(Localization.GetFormattedText((_type == ClanPropertyType.Abbr) ? _nonUniqueAbbrTag : _nonUniqueNameTag));
            break;
        case ClanValidationResult.Forbidden:
            ShowError(Localization.GetFormattedText((_type == ClanPropertyType.Abbr) ? _forbiddenTag : _forbiddenNameTag));
            break;
        default:
            ShowError();
            break;
        }
    }

    private void HandleValidationError(int status, BattleMechs.Client.Message.ResponseError code, BattleMechs.Client.Message.ErrorMessage message)
    {
        // Any request failure, whatever its status or code, shows the same fixed text from the
        // clan error keys.
        ShowError(Localization.GetText("clan/" + GameUI.ClanErrorPopup.ClansErrors.error_name_interrupted));
    }
}
