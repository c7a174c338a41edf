/*
 * Inbox message that reads two optional parameters from the server message: a with_checkboxes flag
 * and a rate-app case string, both matched by key regardless of case. Marking it read also reports
 * the read to the server inbox.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Core;

namespace Game.Mail
{
    public class RateAppMailMessage : TwoStepDispatchedMail
    {
        private const string _withCheckboxesTag = "with_checkboxes";
        private const string _showReasonTag = "rate_app_case";

        public RateAppMailMessage(InboxMessage msg) : base(msg.id)
        {
            var withCheckboxes = msg.parameters.Find(x => String.Compare(x.key, _withCheckboxesTag, StringComparison.OrdinalIgnoreCase) == 0);
            if (withCheckboxes != null)
            {
                bool parsedWithCheckboxes;
                // Any value other than "true" or "false" in any case leaves WithCheckboxes at its
                // default of false.
                if (Boolean.TryParse(withCheckboxes.value, out parsedWithCheckboxes))
                {
                    WithCheckboxes = parsedWithCheckboxes;
                }
            }

            var showReason = msg.parameters.Find(x => String.Compare(x.key, _showReasonTag, StringComparison.OrdinalIgnoreCase) == 0);
            if (showReason != null)
            {
                ShowReason = showReason.value;
            }
        }

        public bool WithCheckboxes { get; private set; }
        public string ShowReason { get; private set; }

        public override void OnMarkedAsRead(Action onSuccess, Action onError)
        {
            base.OnMarkedAsRead(onSuccess, onError);
            // Sent after the base handling with null callbacks, so its result is never observed
            // here.
            RestApiClient.CommonResource.ReadInbox(Id, null, null);
        }
    }
}
