/*
 * Shows inbox service state on an Image: green while the service is launched, gray otherwise. It
 * spins a loading icon while a fetch runs and uses a Hint to report each fetch result. Mail
 * subscriptions exist only while the component is enabled, so OnEnable re-reads the current
 * service state and fetch status it may have missed. A fetch that finishes, is canceled or is
 * followed by an inbox reset always stops the spinner.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Core;
using UnityEngine;
using UnityEngine.UI;

using static Game.Mail.MailMessenger;

namespace Game.Inbox.UI
{
    [RequireComponent(typeof(Image))]
    public class InboxMarker : MonoBehaviour,
        Mail.IMailSubscriber<InboxServiceLaunched>,
        Mail.IMailSubscriber<InboxServiceFinished>,
        Mail.IMailSubscriber<FetchLaunched>,
        Mail.IMailSubscriber<FetchFinished>,
        Mail.IMailSubscriber<FetchCanceled>,
        Mail.IMailSubscriber<InboxReset>
    {
        [SerializeField] private Hint _hint;
        [SerializeField] private Image _loadingIcon;
        private Coroutine _loadingIconAnimationCoroutine;

        public void MailReceived(InboxServiceLaunched message)
        {
            UpdateBackgroundColor();
        }

        public void MailReceived(InboxServiceFinished message)
        {
            UpdateBackgroundColor();
        }

        public void MailReceived(FetchLaunched message)
        {
            ShowLoadingIcon();
        }

        public void MailReceived(FetchFinished message)
        {
            HideLoadingIcon();

            // A successful fetch reports its diff counts; any other status shows "Denied".
            if (message.Status == FetchStatus.Success)
            {
                var diff = message.Diff;

                if (diff.Records.Count > 0)
                {
                    // Copies the per-record statuses so each kind can be counted, e.g. two added
                    // and one modified records give "+2/m1/-0".
                    var statusList = new List<Diff.RecordStatus>(diff.Records.Values);

                    int added = statusList.FindAll(status => status == Diff.RecordStatus.Added).Count;
                    int modified = statusList.FindAll(status => status == Diff.RecordStatus.Modified).Count;
                    int removed = statusList.FindAll(status => status == Diff.RecordStatus.Removed).Count;

                    _hint.ShowText(string.Format("+{0}/m{1}/-{2}", added, modified, removed));
                }
                else
                    _hint.ShowText("No changes");
            }
            else
                _hint.ShowText("Denied");
        }

        public void MailReceived(FetchCanceled message)
        {
            HideLoadingIcon();
        }

        public void MailReceived(InboxReset message)
        {
            HideLoadingIcon();
        }

        #region Unity API

        private void OnEnable()
        {
            Subscribe<InboxServiceLaunched>(this);
            Subscribe<InboxServiceFinished>(this);
            Subscribe<FetchLaunched>(this);
            Subscribe<FetchFinished>(this);
            Subscribe<FetchCanceled>(this);
            Subscribe<InboxReset>(this);

            UpdateBackgroundColor();
            var inboxService = MenuContext.InboxService;
            // If a fetch was already running when the marker became enabled, the spinner is
            // started without waiting for a FetchLaunched message.
            if (inboxService != null && inboxService.Fetching)
                ShowLoadingIcon();
        }

        private void OnDisable()
        {
            // Stops the spinner before unsubscribing, so no animation is left running on a
            // disabled marker.
            HideLoadingIcon();

            Unsubscribe<InboxServiceLaunched>(this);
            Unsubscribe<InboxServiceFinished>(this);
            Unsubscribe<FetchLaunched>(this);
            Unsubscribe<FetchFinished>(this);
            Unsubscribe<FetchCanceled>(this);
            Unsubscribe<InboxReset>(this);
        }

        #endregion

        private void UpdateBackgroundColor()
        {
            // ?? binds tighter than ?:, so a missing service counts as not launched and gives
            // gray.
            GetComponent<Image>().color = MenuContext.InboxService?.Launched ?? false ? Color.green : Color.gray;
        }

        private void ShowLoadingIcon()
        {
            _loadingIcon.gameObject.SetActive(true);
            LaunchLoadingIconAnimation();
        }

        private void HideLoadingIcon()
        {
            FinishLoadingIconAnimation();
            _loadingIcon.gameObject.SetActive(false);
        }

        #region Loading Icon Animation

        private void LaunchLoadingIconAnimation()
        {
            // Keeps at most one spinner coroutine running.
            if (_loadingIconAnimationCoroutine != null)
                return;

            _loadingIconAnimationCoroutine = StartCoroutine(LoadingIconAnimationCoroutine());
        }

        private void FinishLoadingIconAnimation()
        {
            if (_loadingIconAnimationCoroutine == null)
                return;

            StopCoroutine(_loadingIconAnimationCoroutine);
            // The reference is cleared so a later ShowLoadingIcon can start a new animation.
            _loadingIconAnimationCoroutine = null;
        }

        /// <summary>
        /// Rotates clockwise one full turn per period; elapsed wraps modulo period, so with period
        /// 1 and elapsed 0.25 the icon is at 90 degrees and the angle stays bounded.
        /// </summary>
        private IEnumerator LoadingIconAnimationCoroutine(float period = 1f)
        {
            float elapsed = 0f;

            WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

            while (true)
            {
                _loadingIcon.rectTransform.rotation = Quaternion.AngleAxis(360f * elapsed / period, -Vector3.forward);

                yield return waitForEndOfFrame;

                elapsed = (elapsed + Time.deltaTime) % period;
            }
        }

        #endregion
    }
}
