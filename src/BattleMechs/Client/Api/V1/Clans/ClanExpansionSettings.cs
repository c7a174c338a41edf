/*
 * Holds the window, from AvailableFrom to AvailableTo, that bounds clan expansion.
 */
using System;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class ClanExpansionSettings
	{
		[ProtoMember(1)]
		public DateTime AvailableFrom { get; set; }
		[ProtoMember(2)]
		public DateTime AvailableTo { get; set; }
	}
}
