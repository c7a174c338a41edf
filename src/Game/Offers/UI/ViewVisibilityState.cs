/*
 * Visibility levels 0 to 2; NotVisible is an alias of Invisible.
 */
namespace Game.Offers.UI
{
    public enum ViewVisibilityState
    {
        Invisible = 0,
        NotVisible = Invisible,
        VisiblePartially = 1,
        Visible = 2
    }
}
