/*
 * Builds a two-step dispatched mail from an InboxMessage by reading four optional parameters: a
 * push localisation key, a push reason, an authorization flag and a feedback URL. A missing
 * parameter leaves its property null or false. Marking as read makes the same ReadInbox round trip
 * as inbox mail, and the server reply is applied to the wallet after the success callback runs.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Core;

namespace Game.Mail
{
    public class InternalMailMessage : TwoStepDispatchedMail
    {
        private const string _locKeyTag = "push_loc_key";
        private const string _reasonTag = "push_reason";
        private const string _needAuthorizationTag = "try_to_authorize_in_center";
        private const string _feedbackUrlTag = "feedback_url";
        public string PushLocKey { get; private set; }
        public string PushReason { get; private set; }
        public bool NeedAuthorization { get; private set; }
        public string FeedbackUrl { get; private set; }

        public InternalMailMessage(InboxMessage msg)
            : base(msg.id)
        {
            // Each lookup compares keys with OrdinalIgnoreCase, so PUSH_LOC_KEY and push_loc_key
            // both match.
            var pushLocKey = msg.parameters.Find(x => String.Compare(x.key, _locKeyTag, StringComparison.OrdinalIgnoreCase) == 0);
            if (pushLocKey != null)
                PushLocKey = pushLocKey.value;
            var pushReson = msg.parameters.Find(x => String.Compare(x.key, _reasonTag, StringComparison.OrdinalIgnoreCase) == 0);
            if (pushReson != null)
                PushReason = pushReson.value;
            var needAuth = msg.parameters.Find(x => String.Compare(x.key, _needAuthorizationTag, StringComparison.OrdinalIgnoreCase) == 0);
            // Convert.ToBoolean accepts True or False in any case and returns false for null. Any
            // other text throws FormatException out of this constructor.
            if (needAuth != null)
                NeedAuthorization = Convert.ToBoolean(needAuth.value);
            var feedbackUrl = msg.parameters.Find(x => String.Compare(x.key, _feedbackUrlTag, StringComparison.OrdinalIgnoreCase) == 0);
            if (feedbackUrl != null)
                FeedbackUrl = feedbackUrl.value;
        }

        public override void OnMarkedAsRead(Action onSuccess, Action onError)
        {
            base.OnMarkedAsRead(onSuccess, onError);
            RestApiClient.CommonResource.ReadInbox(Id, message =>
            {
                if (onSuccess != null)
                    onSuccess();
                MenuContext.Wallet.Apply(message);
            }, (status, code, msg) =>
            {
                if (onError != null)
                    onError();
            });
        }
    }
}
