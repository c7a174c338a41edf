using Game.Inbox;

namespace GameUI
{
    /// <summary>
    /// A festival popup that FestivalPopupFactory fills with the inbox record that raised it.
    /// </summary>
    public interface IFestivalInfoPopup
    {
        void SetModel(FestivalPopupNotification model);
    }
}
