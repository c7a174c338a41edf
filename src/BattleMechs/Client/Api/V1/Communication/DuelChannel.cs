/*
 * Chat channel whose Id is the duel's identifier string, stored as given.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Communication
{
	[ProtoContract]
	public class DuelChannel : Channel
	{
		public DuelChannel()
		{
		}

		public DuelChannel(string id)
		{
			Id = id;
		}
	}
}
