/*
 * Declares the battle pop-up contracts. The base view has show, hide, back, and
 * foreground/background calls, each with matching events. Views derived from it cover leave
 * confirmation, connection loss, active buffs, spectating and the battle menu, and each adds the
 * click events its buttons raise. IBattleMenuPresenter extends a presenter with whether spawning
 * is available and the time until it is.
 */
using System;

namespace GameUI
{
    /// <summary>
    /// A battle pop-up as BattleViewsNavigator stacks it.
    /// </summary>
    public interface IBattleView
    {
        event EventHandler OnShowed;

        event EventHandler OnHided;

        event EventHandler OnEnterForeground;

        event EventHandler OnEnterBackground;

        void Show();

        void Hide();

        void HandleBackClick();

        void DidEnterForeground();

        void DidEnterBackground();

        /// <summary>
        /// Asked by the navigator while this view is shown.
        /// </summary>
        bool IsMenuAccessible();
    }

    public interface IBattleConfirmationView : IBattleView
    {
        event EventHandler OnCancelClickEvent;

        event EventHandler OnOkClickEvent;

        void ChangeBattleLeaveInfo();
    }

    public interface IBattleConnectionView : IBattleView
    {
        event EventHandler OnOkClickEvent;

        /// <summary>
        /// Takes text the caller has already formatted.
        /// </summary>
        void SetTime(string value);

        void ShowButton();

        void HideButton();
    }

    public interface IActiveBuffsView : IBattleView
    {
        event EventHandler OnCancelClickEvent;

        void FillList(BattleMechs.Client.Message.Buff.ClientBuffInfo[] buffs);
    }

    public interface ISpectatorView : IBattleView
    {
        event EventHandler OnLeftClickEvent;

        event EventHandler OnRightClickEvent;

        event EventHandler OnLeaveClickEvent;
    }

    public interface IBattleMenuView : IBattleView
    {
        event EventHandler OnChangeMechClickEvent;

        event EventHandler OnLeaveClickEvent;

        event EventHandler OnCloseClickEvent;

        event EventHandler OnSensivityValueChangeEvent;

        float Sensivity { get; set; }

        /// <summary>
        /// Write-only: the presenter supplies the bounds and reads back only Sensivity.
        /// </summary>
        float MinSensivity { set; }

        float MaxSensivity { set; }

        void ChangeBattleLeaveTip();

        void UpdateChangeMechButton();
    }

    public interface IBattleMenuPresenter : IBattlePresenter
    {
        bool IsSpawnAvailable { get; }

        float TimeToSpawnAvailable { get; }
    }
}
