/*
 * Presents a load request whose underlying request can be swapped, as the fallback provider does
 * when a main load fails. State properties, events and commands forward to InnerRequest, so
 * callers holding the wrapper see the current inner request. SetInnerRequest moves Completed
 * subscribers to the replacement, so they are notified by the request that actually finishes.
 */
using System;
using ZENRIVAN.ResourceSystem.Infrastructure;

namespace ZENRIVAN.ResourceSystem.ResourceProviders.AssetsProvider
{
    public class LoadAssetRequestWrapper<TResourceType> : LoadAssetRequest<TResourceType>
        where TResourceType : class
    {
        /// <summary>
        /// The base constructor receives the first request's key, reference info, response,
        /// progress, priority and load mode.
        /// </summary>
        public LoadAssetRequestWrapper(LoadAssetRequest<TResourceType> loadAssetRequest)
            : base(loadAssetRequest.AssetKey,
                loadAssetRequest.ReferenceInfo,
                loadAssetRequest.Response,
                loadAssetRequest.OnProgress,
                loadAssetRequest.Priority,
                loadAssetRequest.LoadMode)
        {
            InnerRequest = loadAssetRequest;
        }

        public LoadAssetRequest<TResourceType> InnerRequest { get; private set; }
        #region events

        /// <summary>
        /// Copy of the Completed subscribers, kept so SetInnerRequest can detach them from the old
        /// request and attach them to the new one.
        /// </summary>
        private Action _completed;

        /// <summary>
        /// Handlers go on the inner request and are moved along when the inner request is replaced.
        /// </summary>
        public override event Action Completed
        {
            add
            {
                _completed += value;
                InnerRequest.Completed += value;
            }
            remove
            {
                _completed -= value;
                InnerRequest.Completed -= value;
            }
        }

        public override event Action Canceled
        {
            // Forwarded to whichever request is inner at the moment the handler is added or
            // removed.
            add { InnerRequest.Canceled += value; }
            remove { InnerRequest.Canceled -= value; }
        }

        public override event Action<RequestPriority> PriorityChanged
        {
            add { InnerRequest.PriorityChanged += value; }
            remove { InnerRequest.PriorityChanged -= value; }
        }
        #endregion

        #region properties

        public override OnProgress OnProgress
        {
            get { return InnerRequest.OnProgress; }
            set { InnerRequest.OnProgress = value; }
        }

        public override Exception Error
        {
            get { return InnerRequest.Error; }
        }

        public override RequestPriority Priority
        {
            get { return InnerRequest.Priority; }
            set { InnerRequest.Priority = value; }
        }

        public override bool IsCanceled
        {
            get { return InnerRequest.IsCanceled; }
        }

        public override bool IsInProgress
        {
            get { return InnerRequest.IsInProgress; }
            // Setter ignored: progress state is read only from the inner request.
            protected set { }
        }

        public override bool IsFinished
        {
            get { return InnerRequest.IsFinished; }
            // Setter ignored, as for IsInProgress.
            protected set { }
        }

        public override bool Success
        {
            get { return InnerRequest.Success; }
        }

        public override bool HasErrors
        {
            get { return InnerRequest.HasErrors; }
        }
        #endregion

        #region publicMethods

        public override void ProcessRequest()
        {
            // Always acts on the current inner request, so after a swap it processes the
            // replacement.
            InnerRequest.ProcessRequest();
        }

        public override void Cancel()
        {
            InnerRequest.Cancel();
        }

        /// <summary>
        /// Existing Completed subscribers are moved to the new request; other event subscribers are not.
        /// </summary>
        public void SetInnerRequest(LoadAssetRequest<TResourceType> loadAssetRequest)
        {
            if (_completed != null)
            {
                // Detaching from the old request keeps its completion from notifying these
                // handlers, so they run for the replacement instead.
                InnerRequest.Completed -= _completed;
                loadAssetRequest.Completed += _completed;
            }
            // When no Completed handler was ever added, only the reference changes.
            InnerRequest = loadAssetRequest;
        }
        #endregion
    }
}
