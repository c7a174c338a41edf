/*
 * Captures a 1200 by 630 screenshot of the post-combat result and shares it. Start builds settings
 * carrying the loaded profiles and launches a snapshot request for the snapshot prefab. On success
 * the image is shared under a post type chosen from the match. On either outcome the request is
 * dropped and the caller's callback is invoked. Cancel stops a request that is still pending.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Message.Battle;
using Game.Core;
using Game.Logger;
using Game.Match;
using Game.Snapshot;
using Scripts.Utils;
using UnityEngine;

namespace MVCS.View.PostCombat
{
	public class PostCombatSnapshotSubService
	{
		private const int SnapshotSx = 1200;
		private const int SnapshotSy = 630;
		private const string SnapshotPrefabName  = "UI/Snapshot/PostCombatSnapshotUI";

		private SnapshotRequest _snapshotRequest;

		public void Start( IMatchInfo match,
			Dictionary<string, PlayerProfile> loadedProfiles,
			bool isSquadMatch,
			Action callback,
			GameObject referrer )
		{
			var settings = new PostCombatSnapshotSettings
			{
				w = SnapshotSx,
				h = SnapshotSy,
				LoadedProfiles = loadedProfiles
			};

			_snapshotRequest = new SnapshotRequest( SnapshotPrefabName, sender =>
			{
				// Duel comes first, so a duel played in a squad is still shared as a duel post.
				var type = match.MmType == MatchMakingType.Duel
					? PostInfo.PostType.PostcombatDuel
					: isSquadMatch ? PostInfo.PostType.PostcombatSquad : PostInfo.PostType.Postcombat;

				MenuContext.ShareService.ShareScreenshot( type, sender.Snapshot );
				OnSnapshotFinished();

				callback.SafeInvoke();
			}, _ =>
			{
				OnSnapshotFinished();
				callback.SafeInvoke();
			}, settings, referrer, "SnapshotAgent" );

			_snapshotRequest.Launch();
		}

		public void Cancel()
		{
			_snapshotRequest?.Cancel();
		}

		private void OnSnapshotFinished()
		{
			_snapshotRequest = null;
		}
	}
}
