/*
 * Registers its spawn point sets with a TDM match under its configured team id, if the match type
 * passes the mask.
 */
using UnityEngine;

namespace Game.Match
{
	public class TDMSpawnPoints : SpawnPoints
	{
		[SerializeField]
		private TeamId _teamId;
		protected override void Start()
		{
			var match = Match.instance as TDMMatch;
			if (match == null || (_matchTypeMask & match.matchType) == 0)
			{
				return;
			}

			match.SetSpawnPoints(_spawnPointSets, (int)_teamId);
		}
	}
}
