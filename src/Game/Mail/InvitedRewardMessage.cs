/*
 * Inbox reward mail for an invited player, filled from the inbox message's key-value parameters
 * and confirmed with the server when read. Marking it read reports the outcome to the caller, then
 * applies the server reply to the wallet and reloads the player's mechs and equipment.
 */
namespace Game.Mail
{
	using BattleMechs.Client;
	using BattleMechs.Client.Message;
	using Game.Core;
	using System;

	public class InvitedRewardMessage: TwoStepDispatchedMail
	{
		private const string _inviterTag		= "inviter";
		private const string _inviterFbIdTag	= "inviter_id";
		private const string _inviterLvlTag     = "inviter_lvl";

		private const string _mechTypeTag 		= "mech_type_id";
		private const string _mechLvlTag		= "mech_lvl";

		public InvitedRewardMessage(InboxMessage msg) : base (msg.id)
		{
			// Keys match case-insensitively and the first matching pair wins; a missing key leaves
			// the property at null or zero.
			StringToString inviterName	= msg.parameters.Find(x => string.Compare(x.key, _inviterTag, StringComparison.OrdinalIgnoreCase) == 0);
			if (inviterName != null)
				InviterName		= inviterName.value;
				
			StringToString inviterFbId	= msg.parameters.Find(x => string.Compare(x.key, _inviterFbIdTag, StringComparison.OrdinalIgnoreCase) == 0);
			if (inviterFbId != null)
				InviterFbId		= inviterFbId.value;

			StringToString mechTypeId	= msg.parameters.Find(x => string.Compare(x.key, _mechTypeTag, StringComparison.OrdinalIgnoreCase) == 0);
			if (mechTypeId != null)
				MechTypeId		= mechTypeId.value;
				
			StringToString mechLvl		= msg.parameters.Find(x => string.Compare(x.key, _mechLvlTag, StringComparison.OrdinalIgnoreCase) == 0);
			// Convert.ToInt32 throws FormatException on non-numeric text, which aborts
			// construction, while a null value converts to 0.
			if (mechLvl != null)
				MechLvl			= Convert.ToInt32(mechLvl.value);

            StringToString inviterLvl = msg.parameters.Find(x => string.Compare(x.key, _inviterLvlTag, StringComparison.OrdinalIgnoreCase) == 0);
            if (inviterLvl != null)
                InviterLvl = Convert.ToInt32(inviterLvl.value);

		}
		
		public override void OnMarkedAsRead(Action onSuccess, Action onError)
		{
			base.OnMarkedAsRead(onSuccess, onError);
            // The success callback runs before the wallet update and mech reload, so it still sees
            // the old wallet state; a failure only reaches onError, when one is given.
            RestApiClient.CommonResource.ReadInbox(Id,
                (message) =>
                {
                    if (onSuccess != null)
                        onSuccess();

                    MenuContext.Wallet.Apply(message);
                    Player.LoadMechsAndEquip(null, null);
                },
                (int status, ResponseError code, ErrorMessage msg) =>
                {
                    if (onError != null)
                        onError();

                });
		}
		
		public string InviterName { get; private set; }
		public string InviterFbId { get; private set; }
        public int InviterLvl { get; private set; }

        public string MechTypeId { get; private set; }
		public int MechLvl { get; private set; }
	}
}
