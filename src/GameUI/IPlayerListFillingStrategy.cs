using Game.Core;

namespace GameUI
{
    /// <summary>
    /// Where a PlayerList takes its players from: Fill may use data already fetched, ManualFill asks
    /// again; both end with the list's FinishFillingList.
    /// </summary>
    public interface IPlayerListFillingStrategy
    {
        string EmptyMessage { get; }

        Holder Fill(PlayerList list);

        Holder ManualFill(PlayerList list);

        void CancelFilling();
    }
}
