using System.Collections.Generic;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Players
{
	[ProtoContract]
	public class GetPlayerInfoMultiStoreRequest
	{
		[ProtoMember(1)]
		public List<Player> Players { get; set; }

		/// <summary>
		/// A player id with the store the player plays from.
		/// </summary>
		[ProtoContract]
		public class Player
		{
			[ProtoMember(1)]
			public string Id { get; set; }
			[ProtoMember(2)]
			public string Store { get; set; }
		}
	}
}
