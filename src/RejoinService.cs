/*
 * Offers to rejoin a squad or a duel once the player has loaded. It picks a strategy from saved
 * squad keys in PlayerPrefs or from the duel manager's last duel. Within MaxTimeBack of the saved
 * change it shows a confirmation popup; past that it finishes as Kicked. The popup's buttons hand
 * the choice to the strategy, which reports back through OnFinish.
 */
using Scripts.Utils;
public class RejoinService : Game.Core.Service
{
    private const long MaxTimeBack = 3000000L;//50 min
    private Game.Core.Holder _rejoinHolder;
    private IRejoinableStrategy _rejoinableStrategy = null;

    public override void Begin()
    {
        // If the player is already loaded the check runs at once; otherwise it waits for the load
        // event and watches for reloads.
        if (Player.isLoaded)
        {
            TryGetSquadAfterDisconnect();
        }
        else
        {
            Player.playerLoadedEvent += TryGetSquadAfterDisconnect;
            Player.playerReloadingEvent += OnPlayerReloading;
        }
    }

    public override void End()
    {
        Player.playerLoadedEvent -= TryGetSquadAfterDisconnect;
        Player.playerReloadingEvent -= OnPlayerReloading;
        _rejoinHolder.SafeRelease();
    }

    private void OnPlayerReloading()
    {
        // A reload swaps the reloading handler for the loaded one, so the check runs again once
        // the reload completes.
        Player.playerReloadingEvent -= OnPlayerReloading;
        Player.playerLoadedEvent += TryGetSquadAfterDisconnect;
    }

    private void FillStrategy()
    {
        // Squad data takes precedence over duel data. If neither is present, the field keeps its
        // current value, which is null on the first run.
        if (HasSquadSavedInfo)
        {
            _rejoinableStrategy = new SquadRejoinableStrategy();
        }
        else if (HasDuelSavedInfo)
        {
            _rejoinableStrategy = new DuelRejoinableStrategy();
        }
    }

    private bool HasSquadSavedInfo
    {
        get
        {
            // Both keys must exist; either one alone is not enough.
            return UnityEngine.PlayerPrefs.HasKey("SquadId") && UnityEngine.PlayerPrefs.HasKey("SquadChangeTime");
        }
    }

    private bool HasDuelSavedInfo
    {
        get
        {
            return
                Game.Core.PlayerContext.DuelManager != null &&
                !string.IsNullOrEmpty(Game.Core.PlayerContext.DuelManager.LastDuelId) &&
                Game.Core.PlayerContext.DuelManager.DuelChangedTime > 0;
        }
    }


    private void TryGetSquadAfterDisconnect()
    {
        // Unhooking first means each load event triggers at most one check.
        Player.playerLoadedEvent -= TryGetSquadAfterDisconnect;
        FillStrategy();

        if (_rejoinableStrategy == null)
            return;

        if (_rejoinableStrategy.ReconnectForbidden)
            return;

        // A difference exactly equal to MaxTimeBack still counts as in time.
        if (_rejoinableStrategy.GetTimeDiff <= MaxTimeBack)
        {
            CreateRejoinPopup();
        }
        else
        {
            // Kicked skips reconnecting and leaves the saved data in place.
            OnFinish(RejoinResult.Kicked);
        }
    }
    private void CreateRejoinPopup()
    {
        // Cancel hands the choice to RejoinCancel and the second button to Rejoin. Apart from
        // Cancel, the texts come from the strategy.
        GameUI.UniversalPopupParameters parameters = new GameUI.UniversalPopupParameters()
        {
            CaptionText = string.Empty,
            MainText = Game.Localization.Localization.GetText(_rejoinableStrategy.ReconnectConfirmation, false),
            HideButton = true,
            DialogType = GameUI.UniversalPopupParameters.PopupType.DialogWithUnclickableBg,
            Buttons = new GameUI.ButtonForPopupParameters[]
                {
                    new GameUI.ButtonForPopupParameters()
                    {
                        Text = Game.Localization.Localization.GetText("Cancel", true),
                        PropagateBehaviorOnHideClick = true,
                        OnClick = OnRejoinCancelClick,
                        Sound = UISounds.Cancel
                    },
                    new GameUI.ButtonForPopupParameters()
                    {
                        Text = Game.Localization.Localization.GetText(_rejoinableStrategy.ReconnectConfirmationButton, true),
                        Decision = GameUI.ButtonDecisionColor.Good,
                        OnClick = OnRejoinClick,
                        Sound = UISounds.Click
                    }
                }
        };

        GameUI.UniversalPopup.Create(parameters, null);
    }

    private void OnRejoinClick()
    {
        Game.Core.MenuContext.CoreGameUI.ShowLoadingSplash(true);
        if (_rejoinableStrategy != null)
        {
            // The holder is kept so End or OnFinish can release a request that is still running.
            _rejoinHolder = _rejoinableStrategy.Rejoin(OnFinish);
        }
    }

    private void OnRejoinCancelClick()
    {
        if (_rejoinableStrategy != null)
        {
            _rejoinableStrategy.RejoinCancel(OnFinish);
        }
    }

    private void OnFinish(RejoinResult result)
    {
        // Runs for every outcome: it drops the rejoin holder and hides the splash shown by
        // OnRejoinClick.
        Game.Core.Holder.SafeRelease(ref _rejoinHolder);
        Game.Core.MenuContext.CoreGameUI.HideLoadingSplash();
        if (result != RejoinResult.Kicked)
        {
            // Any result other than Kicked reconnects and deletes the saved data, so the prompt
            // does not return on the next load.
            Game.Core.ApplicationContext.HangarClient.ReconnectToCurrent(null, null, true);
            if (_rejoinableStrategy != null)
            {
                _rejoinableStrategy.DeleteSavedData();
            }
        }
    }

}
