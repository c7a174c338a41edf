/*
 * UI control states: Disabled 0, Enabled 1, Active 2.
 */
namespace Game.UI
{
    public enum UIControlState
    {
        Disabled = 0,
        Enabled = 1,
        Active = 2
    }
}
