/*
 * Popup layout choice; PlainScroll is 0, the default for an unset field.
 */
namespace BattleMechs.Client.Message.Popup
{
    public enum PopupStyle
    {
        PlainScroll,
        BigBanner,
    }
}
