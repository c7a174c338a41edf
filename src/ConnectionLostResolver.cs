/*
 * Shows a reconnect dialog whenever a HangarClientConnectionLost mail arrives between Start and
 * Stop, and leaves the Cancel and reconnect actions and error handling to subclasses. The popup
 * fields double as "already shown" guards, so repeated mail never stacks dialogs. In the duel
 * variant, reconnect refreshes the duel and shows a spinner on the reconnect button while it runs.
 * Success closes the dialog. Failure either shows a loading-error popup that leads back to the
 * reconnect dialog, or shows a duel error popup that ends in cancel. Stop unsubscribes, closes
 * both popups and releases any pending refresh.
 */
using System;
using Common;
using Common.Message;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Game.Utils;
using GameUI;
using Scripts.Utils;
using UnityEngine;
using BattleMechs.Client.Api.V1.Reminder;
using BattleMechs.Client.Message;

public abstract class ConnectionLostResolver : IMailSubscriber<HangarClientConnectionLost>
{
    protected UniversalPopup _reconnectionPopup;
    protected UniversalPopup _errorLoadingPopup;
    /// <summary>
    /// Handle for the pending duel refresh; it is released before a new refresh starts, in both
    /// refresh callbacks, and in Stop.
    /// </summary>
    protected Holder _refreshHolder;

    private const string TryToReconnectButton = "squad/rejoin_after_disconnect_button";
    private const string LoadingErrorTag = "Loading error";
    
    public event Action OnCancel;

    /// <summary>
    /// Localization key for the dialog's main text; subclasses override it, and the base returns an
    /// empty key.
    /// </summary>
    protected virtual string ReconnectDescTag { get { return string.Empty; }}
    
    protected abstract void TryToHandleError(int status, ResponseError error);

    protected ConnectionLostResolver()
    {

    }

    public void Start()
    {
        MailMessenger.Subscribe<HangarClientConnectionLost>(this);
    }

    public void Stop()
    {
        // Unsubscribing before closing the popups keeps further connection-lost mail from
        // reopening the dialog after Stop.
        MailMessenger.Unsubscribe<HangarClientConnectionLost>(this);
        CloseReconnectionPopup();
        CloseErrorLoadingPopup();
        Holder.SafeRelease(ref _refreshHolder);
    }

    public void MailReceived(HangarClientConnectionLost message)
    {
        ShowConnectionLostPopup();
    }

    protected void CloseReconnectionPopup()
    {
        if (_reconnectionPopup != null)
        {
            _reconnectionPopup.Close();
            _reconnectionPopup = null;
        }
    }

    protected void CloseErrorLoadingPopup()
    {
        if (_errorLoadingPopup != null)
        {
            _errorLoadingPopup.Close();
            _errorLoadingPopup = null;
        }
    }

    protected void ShowConnectionLostPopup()
    {
        if (_reconnectionPopup != null) return;

        // HideAfterAnyButtonClick is false, so button clicks leave the dialog open. The handlers
        // close it themselves, which lets the reconnect button stay visible with its loading
        // indicator during a refresh.
        UniversalPopupParameters parameters = new UniversalPopupParameters()
        {
            CaptionText = string.Empty,
            MainText = Localization.GetText(ReconnectDescTag, false),
            HideButton = false,
            HideAfterAnyButtonClick = false,
            DialogType = UniversalPopupParameters.PopupType.DialogWithUnclickableBg,
            Buttons = new[]
            {
                new ButtonForPopupParameters()
                {
                    // Cancel is button index 0 and reconnect is index 1;
                    // DuelConnectionLostResolver relies on index 1 to find the reconnect button.
                    Text = Localization.GetText("Cancel", true),
                    PropagateBehaviorOnHideClick = true,
                    OnClick = OnCancelClick,
                    Sound = UISounds.Cancel
                },
                new ButtonForPopupParameters()
                {
                    Text = Localization.GetText(TryToReconnectButton, true),
                    Decision = ButtonDecisionColor.Good,
                    OnClick = OnReconnectClick,
                    Sound = UISounds.Click
                }
            }
        };

        _reconnectionPopup = UniversalPopup.Create(parameters, null);
    }

    protected void ShowLoadingErrorPopup()
    {
        if (_errorLoadingPopup != null) return;

        // The error popup's callback swaps it for the reconnect dialog, so the user can retry.
        _errorLoadingPopup = ErrorPopup.Create(Localization.GetText(LoadingErrorTag, false), () =>
        {
            CloseErrorLoadingPopup();
            ShowConnectionLostPopup();
        }, 
        string.Empty);
    }

    protected void OnCancelDispatch()
    {
        // Subclasses call this after their own cancel steps, so OnCancel subscribers run once the
        // duel has been left.
        OnCancel.SafeInvoke();
    }

    protected abstract void OnReconnectClick();

    protected abstract void OnCancelClick();
}

public class DuelConnectionLostResolver : ConnectionLostResolver
{
    private const string TryToReconnectDesc = "duel/dialogwindow_reconnect_desc";

    public DuelConnectionLostResolver()
    {

    }

    protected override string ReconnectDescTag { get { return TryToReconnectDesc; } }

    protected override void OnCancelClick()
    {
        CloseReconnectionPopup();

        // Cancel means giving up on the duel entirely: the dialog closes and the player leaves the
        // duel before listeners are told.
        PlayerContext.DuelManager.LeaveDuel();

        OnCancelDispatch();
    }

    protected override void OnReconnectClick()
    {
        // With no valid duel this leaves the duel and skips the refresh below.
        if(!DuelManager.HasValidDuel)
        {
            CloseReconnectionPopup();
            OnCancelClick();
            return;
        }

        if (_reconnectionPopup != null)
        {
            // Index 1 is the reconnect button, by the button order built in
            // ShowConnectionLostPopup.
            ButtonForPopup reconnectionButton;
            if (_reconnectionPopup.ButtonsContainer.TryGetButtonByIndex(1, out reconnectionButton))
            {
                reconnectionButton.ShowLoading();
            }
        }

        // Dropping any earlier refresh first keeps only one request pending when reconnect is
        // clicked repeatedly.
        Holder.SafeRelease(ref _refreshHolder);
        _refreshHolder = PlayerContext.DuelManager.RefreshDuel(() =>
        {
            Holder.SafeRelease(ref _refreshHolder);
            CloseReconnectionPopup();
        }, (status, code, message) =>
        {
            Holder.SafeRelease(ref _refreshHolder);
            TryToHandleError(status, code);
        });
    }

    protected override void TryToHandleError(int status, ResponseError error)
    {
        CloseReconnectionPopup();

        // Only NotFound together with status 408 gets the retryable loading-error popup. Any other
        // error, or NotFound with another status, shows a duel error popup whose callback runs
        // OnCancelClick and leaves the duel.
        if (error == ResponseError.NotFound && status == 408)
        {
            ShowLoadingErrorPopup();
            return;
        }

        DuelErrorPopup.Create(error, () => { OnCancelClick(); });
    }
}
