using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Communication
{
	/// <summary>
	/// Chat channel a message goes to; the subclass names the kind and Id the clan, squad or duel.
	/// </summary>
	[ProtoContract]
	[ProtoInclude(10, typeof(ClanChannel))]
	[ProtoInclude(11, typeof(SquadChannel))]
	[ProtoInclude(12, typeof(DuelChannel))]
	public abstract class Channel
	{
		[ProtoMember(1)]
		public string Id { get; set; }
	}
}
