/*
 * Makes a snapshot texture from settings, with success and failure callbacks. Also defines
 * TeammateInfo, which holds a teammate's score line, profile, festival reward, name and squad
 * number.
 */
using System;
using BattleMechs.Client.Api.V1.Battle;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Message.Battle;
using Game.Core;

namespace Game.Snapshot
{
	public interface ISnapshotAgent
	{
		void MakeSnapshot(SnapshotSettings settings, Action<UnityEngine.Texture2D> onSuccess, Action onFailure);
	}

	public struct TeammateInfo
	{
		public ScoreLineMessage ScoreLine;
		public PlayerProfile PlayerProfile;
		public CurrencyCount FestivalReward;
		public string PlayerName;
		public int SquadNumber;
	}
}
