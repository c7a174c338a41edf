/*
 * Holds the ordered list of resurrection price steps, one entry per step.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace BattleMechs.Client.Game
{
	[ProtoContract]
	public class ResurrectionConfig
	{
		[ProtoMember(1)]
		public List<ResurrectionProgressionStep> ResurrectionProgression { get; set; }
	}
}
