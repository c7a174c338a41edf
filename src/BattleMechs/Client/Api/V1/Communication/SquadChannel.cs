/*
 * Chat channel whose Id is the squad's identifier string, stored as given.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Communication
{
	[ProtoContract]
	public class SquadChannel : Channel
	{
		public SquadChannel()
		{
		}

		public SquadChannel(string id)
		{
			Id = id;
		}
	}
}
