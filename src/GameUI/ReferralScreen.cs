/*
 * Requests the referral list before showing the screen. On success it stores the message and shows
 * the screen. On failure it still shows the screen, plus an error popup whose OK returns to the
 * previous screen. Activate then passes the stored info to the referral parts. The request handle
 * is released in both callbacks and on destroy.
 */
using Game.Core;
using BattleMechs.Client.Message;
using System;

namespace GameUI
{
    public class ReferralScreen : UIScreen
    {
        private ReferralInfoMessage _referralInfo;
        /// <summary>
        /// Handle of the pending referral request; released through SafeRelease in both callbacks
        /// and in OnDestroy.
        /// </summary>
        private Holder _holder;

        public override void Show(Action onFinallyShowed)
        {
            _holder = MenuContext.DreamSquadService.GetReferralList(message =>
            {
                _referralInfo = message;
                base.Show(onFinallyShowed);
                Holder.SafeRelease(ref _holder);
            }, (status, code, message) =>
            {
                // On failure, _referralInfo keeps its earlier value, which may be null, and the
                // parts receive that.
                base.Show(onFinallyShowed);
                ErrorPopup.Create(Game.Localization.Localization.GetText("Loading error"), () => { MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen(true); });
                Holder.SafeRelease(ref _holder);
            });
        }

        protected override void OnDestroy()
        {
            Holder.SafeRelease(ref _holder);
            base.OnDestroy();
        }

        public override void Activate()
        {
            // Runs inside base.Show after the response is stored, so the parts get the fetched
            // info.
            _childParts.ForEach(part =>
            {
                if (part is ReferralScreenPart)
                {
                    (part as ReferralScreenPart).SetInfo(_referralInfo);
                }
            });
            base.Activate();
        }
    }
}
