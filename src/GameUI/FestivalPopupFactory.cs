/*
 * Builds the right festival popup for a notification by choosing a prefab path from its mode and
 * whether it is permanent, instantiating it and passing the notification to its IFestivalInfoPopup
 * component. Compensation modes can instead skip the popup: the compensation is fetched
 * asynchronously and a compensation popup is created when it arrives. Create returns null whenever
 * no window is made, so callers must handle a null result.
 */
using Game.Core;
using Game.Inbox;
using UnityEngine;

namespace GameUI
{
    public static class FestivalPopupFactory
    {
        private const string PermanentAnnouncePath = "";

        private const string PermanentStartPath = "UI/Popups/Festival/PermanentStartPopup";

        private const string PermanentAboutToFinishPath = "UI/Popups/Festival/PermanentAboutToFinishPopup";

        private const string PermanentFinishedPath = "UI/Popups/Festival/PermanentFinishPopup";
        
        private const string PermanentBeforeCompensationPath = "UI/Popups/Festival/PermanentBeforeCompensationPopup";

        private const string AnnouncePath = "UI/Popups/Festival/FestivalAnnouncePopup";

        private const string StartPath = "UI/Popups/Festival/FestivalStartPopup";

        private const string AboutToFinishPath = "UI/Popups/Festival/FestivalAboutToFinishPopup";

        private const string FinishedPath = "UI/Popups/Festival/FestivalFinishPopup";

        private const string BeforeCompensationPath = "UI/Popups/Festival/FestivalBeforeCompensationPopup";

        /// <summary>
        /// Returns null when no prefab was created, including the case where the compensation popup
        /// is shown directly.
        /// </summary>
        public static Window Create<T>(T notification) where T : FestivalPopupNotification
        {
            GameObject instantiatedPopupPrefab = CreatePopupInstance(notification);
            if (instantiatedPopupPrefab == null)
            {
                return null;
            }
            // Takes the first MonoBehaviour on the root and relies on it implementing
            // IFestivalInfoPopup and deriving from Window.
            var monoBehaviour = instantiatedPopupPrefab.GetComponent<MonoBehaviour>();
            var popup = monoBehaviour as IFestivalInfoPopup;
            popup.SetModel(notification);
            return monoBehaviour as Window;
        }

        private static GameObject CreatePopupInstance<T>(T notification) where T : FestivalPopupNotification
        {
            // A mode not handled in the switch leaves the path empty, which makes the method
            // return null.
            string path = string.Empty;
            switch (notification.Mode)
            {
                case FestivalPopupMode.Announcement:
                    path = notification.IsPermanent ? PermanentAnnouncePath : AnnouncePath;
                    break;
                case FestivalPopupMode.Start:
                    path = notification.IsPermanent ? PermanentStartPath : StartPath;
                    break;
                case FestivalPopupMode.AboutToFinish:
                    path = notification.IsPermanent ? PermanentAboutToFinishPath : AboutToFinishPath;
                    break;
                case FestivalPopupMode.Finish:
                    path = notification.IsPermanent ? PermanentFinishedPath : FinishedPath;
                    break;
                // Both compensation modes share one branch; a ready or delayed notification goes
                // to the before-compensation popup unless it opts out.
                case FestivalPopupMode.FestivalCompensationReady:
                case FestivalPopupMode.FestivalCompensationDelayed:
                    // When the notification is not a before-compensation one the cast fails and
                    // the before-compensation prefab is used.
                    var beforeCompensation = notification as FestivalPopupBeforeCompensationNotification;
                    if (beforeCompensation != null)
                    {
                        if (!beforeCompensation.ShowBeforeCompensationPopup)
                        {
                            // Opting out fetches the compensation history and creates the
                            // compensation popup from its items once the request completes.
                            MenuContext.CompensationService.FetchFestivalCompensation(beforeCompensation.FestivalId, beforeCompensation.HistoryId)
                                .Done(history => 
                                {
                                    FestivalCompensationPopup.Create(history.items, beforeCompensation.CurrencyValue, beforeCompensation.Id);
                                });
                            // Returning null here stops Create from making a window, since the
                            // compensation popup is built by the callback.
                            return null;
                        }
                    }
                    path = notification.IsPermanent ? PermanentBeforeCompensationPath : BeforeCompensationPath;
                    break;
            }

            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            GameObject instantiatedPopupPrefab = UIUtils.InstantinateElement(path);
            if (instantiatedPopupPrefab == null)
            {
                return null;
            }
            return instantiatedPopupPrefab;
        }
    }
}
