/*
 * A scene component that hands its spawn point sets to the current match at Start, only when the
 * match's type shares a bit with the configured mask.
 */
using System;
using UnityEngine;

namespace Game.Match
{
	public class SpawnPoints : MonoBehaviour
	{
		[SerializeField]
		[Game.Utils.BitMask(typeof(Game.Match.MatchType))]
		protected Game.Match.MatchType _matchTypeMask;

		[SerializeField]
		protected SpawnPointSet[] _spawnPointSets;

		public static int currentPresetIndex
		{
			get;
			private set;
		}

		protected virtual void Start()
		{
			var match = Match.instance;
			// With no match, or with a mask whose AND with the match type is zero, the sets are
			// not registered.
			if (match != null && (_matchTypeMask & match.matchType) != 0)
			{
				match.SetSpawnPoints(_spawnPointSets);
			}
		}

		public Game.Match.MatchType matchTypeMask
		{
			get
			{
				return _matchTypeMask;
			}
		}

		public SpawnPointSet[] spawnPointSets
		{
			get
			{
				return _spawnPointSets;
			}
		}
	}

	[Serializable]
	public class SpawnPointSet
	{
		[HideInInspector]
		public int SpawnPointSetIndex;
		
		[SerializeField]
		public UnityEngine.Transform[] spawnPoints;
	}
}
