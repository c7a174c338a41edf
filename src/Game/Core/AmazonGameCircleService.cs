using BattleMechs.Server.Player;
using Game.Actor;
using Game.Analytics;
using Game.Core.FusionHost;
using Game.Core.Loader;
using Game.Core.Migration;
using Game.Gateway;
using Game.Mail;
using Game.Match;
using UnityEngine;

namespace Game.Core
{
	/// <summary>
	/// The service does no work on begin or end; the handler below only detaches itself.
	/// </summary>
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
