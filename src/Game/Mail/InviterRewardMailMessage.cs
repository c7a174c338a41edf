/*
 * Inbox reward mail sent to the inviter about an invited player, read from the inbox message's
 * key-value parameters: the player id and FbId, the name, level, registered value, reward amount
 * and store. Marking it read confirms it through the server inbox call. On success the caller is
 * notified first, then the reply is applied to the wallet and mechs and equipment are reloaded.
 */
namespace Game.Mail
{
	using BattleMechs.Client;
	using BattleMechs.Client.Message;
	using Game.Core;
	using System;
    using Scripts.Utils;

    public class InviterRewardMailMessage: TwoStepDispatchedMail
	{
		private const string _playerIdTag		= "player_id";
		private const string _fbIdTag			= "fb_id";
		private const string _registeredTag		= "registered";
		private const string _rewardTag			= "reward";
		private const string _nameTag			= "name";
        private const string _levelTag          = "level";
        private const string _platformTag       = "store";
        

		public InviterRewardMailMessage(InboxMessage msg): base(msg.id)
		{
			// Each lookup compares keys case-insensitively and takes the first match; absent keys
			// leave null or 0 in place.
			StringToString playerId 	= msg.parameters.Find(x => string.Compare(x.key, _playerIdTag, StringComparison.OrdinalIgnoreCase) == 0);
			if (playerId != null)
				PlayerId 	= playerId.value;

			StringToString fbId			= msg.parameters.Find(x => string.Compare(x.key, _fbIdTag, StringComparison.OrdinalIgnoreCase) == 0);
			if (fbId != null)
				FbId		= fbId.value;

			StringToString registered	= msg.parameters.Find(x => string.Compare(x.key, _registeredTag, StringComparison.OrdinalIgnoreCase) == 0);
			// Parsed as a 64-bit value, unlike the other numeric fields; non-numeric text throws
			// FormatException out of the constructor.
			if (registered != null)
				Registered	= Convert.ToInt64(registered.value);				

			StringToString reward		= msg.parameters.Find(x => string.Compare(x.key, _rewardTag, StringComparison.OrdinalIgnoreCase) == 0);
			if (reward != null)
				Reward		= Convert.ToInt32(reward.value);

			StringToString name			= msg.parameters.Find(x => string.Compare(x.key, _nameTag, StringComparison.OrdinalIgnoreCase) == 0);
			if ( name != null)
				Name		= name.value;

			StringToString lvl			= msg.parameters.Find(x => string.Compare(x.key, _levelTag, StringComparison.OrdinalIgnoreCase) == 0);
			if ( lvl != null)
				Level       = Convert.ToInt32(lvl.value);

            // The key is "store", but the value is exposed as Platform.
            StringToString platform = msg.parameters.Find(x => string.Compare(x.key, _platformTag, StringComparison.OrdinalIgnoreCase) == 0);
            if (platform != null)
                Platform = platform.value;
        }
		
		public override void OnMarkedAsRead(Action onSuccess, Action onError)
		{
			base.OnMarkedAsRead(onSuccess, onError);
            // The error branch only invokes onError when one is given; the wallet and the mechs
            // are left alone.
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

		public string PlayerId 		{ get; private set; }
		public string FbId 			{ get; private set; }
		public string Name 			{ get; private set; }
		public int Level 			{ get; private set; }
		public long Registered 		{ get; private set; }
		public int Reward 			{ get; private set; }
        public string Platform      { get; private set; }
    }
}
