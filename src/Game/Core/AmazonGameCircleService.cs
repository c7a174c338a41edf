/*
 * A service whose Begin and End do nothing; its one handler only detaches itself from
 * Player.playerLoadedEvent.
 */
using Game.Actor;
using Game.Mail;
using Game.Match;
using UnityEngine;

namespace Game.Core
{
	public class AmazonGameCircleService : Service
	{
		public AmazonGameCircleService()
		{
		}

		public override void Begin()
		{
		}

		public override void End()
		{
		}

		private void OnPlayerLoaded()
		{
			Player.playerLoadedEvent -= OnPlayerLoaded;
		}
	}
}
