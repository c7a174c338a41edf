/*
 * Inbox message that pulls reward display data out of the message's key-value parameters and also
 * keeps the full list. The presentation key is matched regardless of case, while the other keys
 * must match exactly in upper case. A missing key leaves its property null or zero.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message;

namespace Game.Mail
{
    public class RewardMailMessage : InboxMailMessage
    {
        private const string _presentationTag = "presentation";

        public RewardMailMessage(InboxMessage msg) : base(msg)
        {
            var pres = msg.parameters.Find(x => string.Compare(x.key, _presentationTag, StringComparison.OrdinalIgnoreCase) == 0);
            if (pres != null)
            {
                Presentation = pres.value;
            }
            
			Parameters = msg.parameters;
			var proposalName = msg.parameters.Find(x => x.key == "PROPOSAL_NAME");
	        if (proposalName != null)
		        ProposalName = proposalName.value;
			var dronId = msg.parameters.Find(x => x.key == "DRON_ID");
	        if (dronId != null)
		        DronId = dronId.value;
			var softDiff = msg.parameters.Find(x => x.key == "SOFT_DIFF");
	        // Convert.ToInt32 throws on a non-numeric value, so a malformed SOFT_DIFF, HARD_DIFF
	        // or REWARDS_LEFT makes the whole constructor fail; a value of "150" gives 150.
	        if (softDiff != null)
		        SoftCount = Convert.ToInt32(softDiff.value);
			var hardDiff = msg.parameters.Find(x => x.key == "HARD_DIFF");
	        if (hardDiff != null)
		       HardCount = Convert.ToInt32(hardDiff.value);
			var rewardsLeft = msg.parameters.Find(x => x.key == "REWARDS_LEFT");
	        if (rewardsLeft != null)
		        RewardsLeft = Convert.ToInt32(rewardsLeft.value);
        }

        public string Presentation { get; private set; }
		public List<StringToString> Parameters { get; private set; }
		public string ProposalName { get; private set; }
		public string DronId { get; private set; }
		public int SoftCount { get; private set; }
		public int HardCount { get; private set; }
		public int RewardsLeft { get; private set; }
    }
}
