/*
 * Connects EulaContentsPopup to EulaService. Each Requested event cancels any pending load and
 * starts a new one for the popup's URL. A successful load pushes the text into the view, and a
 * failure only clears the request, which leaves retries to the view. TimedOut and OnRemove cancel
 * whatever request is still outstanding.
 */
using System;
using RSG;
using Zenject;

namespace View.Eula
{
    public class EulaContentsPopupMediator : Solvovel.App.MVCS.Mediation.IMediator
    {
        [Inject] private EulaContentsPopup _view;

        public void OnRegister()
        {
            _view.Requested += LoadDocument;
            _view.TimedOut += CancelRequest;
        }

        public void OnRemove()
        {
            _view.Requested -= LoadDocument;
            _view.TimedOut -= CancelRequest;
            CancelRequest();
        }

        /// <summary>
        /// At most one pending load at a time; null when none is pending.
        /// </summary>
        IPromise<string> _request;

        void LoadDocument()
        {
            CancelRequest();
            _request = EulaService.Load(_view.Url);
            if (_request != null)
            {
                _request.Done(OnLoaded, OnLoadingFailed);
            }
        }

        void CancelRequest()
        {
            if (_request != null)
            {
                _request.Cancel();
                _request = null;
            }
        }

        void OnLoaded(string contents)
        {
            _view.SetContents(contents);
            _request = null;
        }

        void OnLoadingFailed(Exception exception)
        {
            _request = null;
        }
    }
}
