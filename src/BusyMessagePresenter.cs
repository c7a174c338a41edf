/*
 * Presenter for the in-battle busy message. Init wires the view's shown and OK events, registers
 * the view with the battle view navigator and starts it hidden. Showing brings the view to the
 * foreground, and OK leaves the current match.
 */
using System;
using Game.Core;
using Game.Match;

public class BusyMessagePresenter : GameUI.IBattlePresenter
{
    private readonly BusyMessageView _busyMessage;

    public BusyMessagePresenter(BusyMessageView busyMessage)
    {
        _busyMessage = busyMessage;
    }

    public void Init()
    {
        _busyMessage.OnShowed += Showed;
        _busyMessage.OnOkClickedEvent += OkClicked;
        MatchContext.BattleViewsNavigator.Register(_busyMessage);
        _busyMessage.Hide();
    }

    public void Terminate()
    {
        _busyMessage.OnOkClickedEvent -= OkClicked;
    }

    public void Showed(object sender, EventArgs e)
    {
        _busyMessage.DidEnterForeground();
    }

    private void OkClicked(object sender, EventArgs e)
    {
        if (Match.instance != null)
        {
            Match.instance.LeaveMatch("Menu", -1, LeaveMatchReason.leave_gameplayui);
        }
    }
}
