/*
 * Carries a clan edit request in which each editable setting sits in its own wrapper object. The
 * initializers give every wrapper a fresh instance, so a newly built command never holds a null
 * member unless one is assigned later.
 */
using BattleMechs.Client.Message;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class ChangeClanPropertiesCommand
	{
		[ProtoMember(1)]
		public StringProperty NewName { get; set; } = new StringProperty();
		[ProtoMember(2)]
		public StringProperty NewAbbreviation { get; set; } = new StringProperty();
		[ProtoMember(3)]
		public StringProperty NewSlogan { get; set; } = new StringProperty();
		[ProtoMember(4)]
		public IntProperty NewCandidateMinimalRating { get; set; } = new IntProperty();
		[ProtoMember(5)]
		public StringProperty CountryFlag { get; set; } = new StringProperty();
		[ProtoMember(6)]
		public BoolProperty HideAtRecommendedClans { get; set; } = new BoolProperty();
	}
}
