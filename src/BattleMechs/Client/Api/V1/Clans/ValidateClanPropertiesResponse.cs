/*
 * Returns one ClanValidationResult per clan text field, so name, abbreviation and slogan can each
 * be flagged independently.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class ValidateClanPropertiesResponse
	{
		[ProtoMember(1)]
		public ClanValidationResult NameValidationResult { get; set; }
		[ProtoMember(2)]
		public ClanValidationResult AbbreviationValidationResult { get; set; }
		[ProtoMember(3)]
		public ClanValidationResult SloganValidationResult { get; set; }
	}
}
