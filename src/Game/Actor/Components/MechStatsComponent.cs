/*
 * Holds the current MechStats and raises Change with the new value on every assignment, even when
 * the value is unchanged.
 */
using System;
using BattleMechs.Client.Message.Battle.Stats;
using Scripts.Utils;

namespace Game.Actor.Components
{
	public class MechStatsComponent
	{
		private MechStats _stats = MechStats.NotModified;
		public MechStats Stats
		{
			get { return _stats; }
			set
			{
				_stats = value;
				Change.SafeInvoke(_stats);
			}
		}

		public event Action<MechStats> Change;
	}
}
