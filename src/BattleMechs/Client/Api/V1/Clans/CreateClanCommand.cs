/*
 * Request to create a clan with the given name, abbreviation, slogan and country flag, all sent as
 * plain strings.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class CreateClanCommand
	{
		[ProtoMember(1)]
		public string ClanName { get; set; }
		[ProtoMember(2)]
		public string ClanAbbreviation { get; set; }
		[ProtoMember(3)]
		public string ClanSlogan { get; set; }
		[ProtoMember(4)]
		public string CountryFlag { get; set; }
	}
}
