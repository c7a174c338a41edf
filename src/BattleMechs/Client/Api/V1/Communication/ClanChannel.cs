/*
 * Chat channel whose Id comes from a clan's long id, so 42 becomes "42".
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Communication
{
	[ProtoContract]
	public class ClanChannel : Channel
	{
		/// <summary>
		/// Needed because declaring the long constructor removes the implicit parameterless one.
		/// </summary>
		public ClanChannel()
		{
		}

		public ClanChannel(long id)
		{
			Id = id.ToString();
		}
	}
}
