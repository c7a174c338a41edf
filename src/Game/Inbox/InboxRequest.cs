/*
 * Requests to the server's communication resource that mark inbox messages as read or remove them.
 * The two abstract bases only pass callbacks, retry count and timeouts on to the generic Request
 * classes, with C as the concrete request type. Each concrete request stores its id list and hands
 * it to the REST call in DoRequest.
 */
using System;
using System.Collections.Generic;

using BattleMechs.Client;
using BattleMechs.Client.Api.V1;

using Game.Core;
using Game.Requests;

namespace Game.Inbox
{
    public abstract class InboxRequest<C> : Request<C>
        where C : InboxRequest<C>
    {
        /// <summary>
        /// Arguments go to Request unchanged; this class adds no behavior of its own.
        /// </summary>
        public InboxRequest(Request<C>.OnSuccess onSuccess, Request<C>.OnFailure onFailure, int retryCount, float[] timeouts)
            : base(onSuccess, onFailure, retryCount, timeouts)
        {
        }
    }

    public abstract class InboxRequest<T, C> : Request<T, C>
        where C : InboxRequest<T, C>
    {
        public InboxRequest(Request<C>.OnSuccess onSuccess, Request<C>.OnFailure onFailure, int retryCount, float[] timeouts)
            : base(onSuccess, onFailure, retryCount, timeouts)
        {
        }
    }

    public class MarkMessagesAsRead : InboxRequest<MarkMessagesAsRead>
    {
        #region Fields
        private List<string> _ids;
        #endregion

        #region Constructors
        /// <summary>
        /// Only onSuccess is required; the other arguments default to null, -1 and null and are
        /// passed on as given.
        /// </summary>
        public MarkMessagesAsRead(List<string> ids, Request<MarkMessagesAsRead>.OnSuccess onSuccess, Request<MarkMessagesAsRead>.OnFailure onFailure = null, int retryCount = -1, float[] timeouts = null) : 
            base(onSuccess, onFailure, retryCount, timeouts)
        {
            // The caller's list is kept by reference, so changing it before the request runs
            // changes what is sent.
            _ids = ids;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns a copy, so callers can't change the ids through this property.
        /// </summary>
        public List<string> Ids { get { return new List<string>(_ids); } }
        #endregion

        #region Protected methods
        protected override Holder DoRequest(Action onSuccess, ErrorCallback onFailure)
        {
            // Returns the Holder produced by the REST call for the stored ids.
            return RestApiClient.CommunicationResource.MarkMessagesAsRead(_ids, onSuccess, onFailure);
        }
        #endregion
    }

    public class RemoveInboxMessages : InboxRequest<RemoveInboxMessages>
    {
        #region Fields
        private List<string> _ids;
        #endregion

        #region Constructors
        /// <summary>
        /// Unlike MarkMessagesAsRead, every argument is required here.
        /// </summary>
        public RemoveInboxMessages(List<string> ids, Request<RemoveInboxMessages>.OnSuccess onSuccess, Request<RemoveInboxMessages>.OnFailure onFailure, int retryCount, float[] timeouts) : 
            base(onSuccess, onFailure, retryCount, timeouts)
        {
            _ids = ids;
        }
        #endregion

        #region Protected methods
        protected override Holder DoRequest(Action onSuccess, ErrorCallback onFailure)
        {
            return RestApiClient.CommunicationResource.RemoveInboxMessages(_ids, onSuccess, onFailure);
        }
        #endregion
    }
}
