/*
 * A clan screen left panel that exposes its ButtonForPopup and can be refreshed.
 */
using GameUI;

public interface IClanScreenLeftPanel
{
    ButtonForPopup Button { get; }
    void DoRefresh();
}
