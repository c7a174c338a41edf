namespace Game.Offers.UI
{
    public enum ViewVisibilityState
    {
        Invisible = 0,
        VisiblePartially = 1,
        Visible = 2
    }
}
