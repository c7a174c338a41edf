/*
 * Reports who changed the clan's properties, with the resulting name, Abbr and slogan values as
 * plain strings.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class ClanPropertiesChanged
	{
		[ProtoMember(1)]
		public string ResponsibleId { get; set; }
		[ProtoMember(2)]
		public string Name { get; set; }
		[ProtoMember(3)]
		public string Abbr { get; set; }
		[ProtoMember(4)]
		public string Slogan { get; set; }
	}
}
