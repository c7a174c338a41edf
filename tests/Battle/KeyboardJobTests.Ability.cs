using System;
using System.Collections.Generic;
using Game.Abilities;
using Game.Core;
using UnityEngine;
using Xunit;
using static Tests.AppJobs;

namespace Tests.Battle
{
	public partial class KeyboardJobTests
	{
		// Back in the menu from a bot match, which loads the server's garage, written as given, of
		// the number of mechs given.
		private static void InTheMenuWithTheGarage(Action write, int mechs)
		{
			write();
			MatchJobTests.StartedBotMatch();
			HudJobTests.LeftBotMatch();
			Assert.True(RunUntil(() => Player.Mechs.Count == mechs, 600), Log);
		}

		// With the ability jobs' garage, the player's jumper holds Space: its jump starts. The menu
		// loads the walker's garage again after.
		[AppJob]
		public void TheSpaceKeyStartsTheMechsAbility()
		{
			AppJobs.BootMenu(Replies, keyboard: true);
			try
			{
				InTheMenuWithTheGarage(AbilityJobTests.GarageReplies, 1 + Host.GameHost.AbilityMechs.Length);
				var jump = AbilityJobTests.Spawned<JumpAbility>("jumper", 3);
				List<bool> states = AbilityJobTests.States(jump);
				WhileHeld(HeldKey(KeyCode.Space), () => Assert.Equal(new[] { true }, states));
				Assert.True(jump.GetComponent<Animator>().GetBool("jump"));
			}
			finally
			{
				InTheMenuWithTheGarage(Replies, 1);
			}
		}
	}
}
