/*
 * Festival popup notification that adds no behavior of its own; FestivalPopupFinishNotification
 * extends it.
 */
namespace Game.Inbox
{
	using GameUI;
	using UnityEngine;

    public class FestivalPopupAnnouncementNotification : FestivalPopupNotification
    {
        public FestivalPopupAnnouncementNotification(FestivalPopupMode mode) : base(mode)
        {
        }
    }
}
