/*
 * Forwards happening popup requests to MenuContext's festival popup notification service.
 */
using Game.Core;
namespace MVCS.Services.Happenings
{
    public class HappeningPopupNotificationService : IHappeningPopupNotificationService
    {
        public void TryShowPopups()
        {
            MenuContext.FestivalPopupsNotificationService.TryShowPopups();
        }
    }
}
