/*
 * Loading popup whose spinner image can appear at once or after a one-second delay. Create
 * instantiates the prefab and calls Hide, so the image starts off. Show(false) starts a coroutine
 * that turns the image on after the delay, and Hide cancels any pending delay before turning it
 * off. Close invokes the close callback and destroys the object.
 */
using UnityEngine;
using System.Collections;

namespace GameUI
{
    public class LoadingPopup : Window
    {
        private const float _delayTime = 1f;
        private Coroutine _delayedShow;
        [SerializeField]
        private GameObject _loadingImage;

        public static LoadingPopup Create(bool showImmediately = true)
        {
            LoadingPopup popup = UIUtils.InstantinateElement("UI/Popups/LoadingPopup").GetComponent<LoadingPopup>();
            // Starting hidden means callers must call Show to make the image appear.
            popup.Hide();
            
            return popup;
        }

        public override void Close()
        {
            // The callback runs before the object is destroyed; this override does not call
            // base.Close.
            if (_onClosePopup != null)
            {
                _onClosePopup();
            }

            Destroy(gameObject);
        }

        public void Show()
        {
            Show(true);
        }

        public void Show(bool showImmediately)
        {
            if (showImmediately)
            {
                ShowLoadingImage();
            }
            else
            {
                ShowAfterDelay();
            }
        }

        private void ShowAfterDelay()
        {
            // Stopping any earlier pending delay leaves at most one delayed show waiting.
            if (_delayedShow != null)
            {
                StopCoroutine(_delayedShow);
            }

            // Unity cannot start a coroutine on an inactive object, so on an inactive popup the
            // delayed show is dropped.
            if (gameObject.activeInHierarchy)
            {
                _delayedShow = StartCoroutine(Delay());
            }
        }

        private IEnumerator Delay()
        {
            yield return new WaitForSeconds(_delayTime);
            ShowLoadingImage();
            // Clearing the handle after the image appears stops Hide from stopping a coroutine
            // that has already finished.
            _delayedShow = null;
        }

        public void Hide()
        {
            // Cancelling here keeps a pending delay from turning the image back on after Hide.
            if (_delayedShow != null)
            {
                StopCoroutine(_delayedShow);
                _delayedShow = null;
            }

            HideLoadingImage();
        }

        private void ShowLoadingImage()
        {
            if (_loadingImage != null)
            {
                _loadingImage.gameObject.SetActive(true);
            }
        }

        private void HideLoadingImage()
        {
            if (_loadingImage != null)
            {
                _loadingImage.gameObject.SetActive(false);
            }
        }
    }
}
