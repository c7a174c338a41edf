using System;
using System.Linq;
using Game.Match;
using Game.UI;
using Host;
using UnityEngine;
using Xunit;
using static Tests.AppJobs;

namespace Tests.Battle
{
	// The battle on a device with a keyboard (the host's start made one), played with its keys and
	// mouse as a player holds them: the play button starts the match jobs' bot match
	// (MatchJobTests), whose player's mech carries a gun and a burst gun on the first two fire
	// buttons.
	[Collection("Engine")]
	public partial class KeyboardJobTests
	{
		// The player's mech in a running bot match with at least the seconds given to run.
		private static Mech Spawned(float seconds = 5)
		{
			AppJobs.BootMenu(MatchJobTests.GarageReplies, keyboard: true);
			KOHBotMatch match = MatchJobTests.StartedBotMatch(seconds);
			Assert.True(RunUntil(() => match.matchState == MatchState.InProgress), Log);
			Mech player = MatchJobTests.SpawnedPlayer();
			AppJobs.Host.Step();
			return player;
		}

		// The move stick shows nothing on a keyboard device; W moves the mech ahead, where the
		// camera looks, and its release stops it.
		[AppJob]
		public void TheWKeyMovesTheMechAndItsReleaseStopsIt()
		{
			var motion = Game.Common.Iface.FindIface<Game.Actor.IMotion>(Spawned());
			Transform stick = UnityEngine.Object.FindObjectOfType<MoveJoystick>().transform;
			Assert.True(stick.gameObject.activeSelf);
			Assert.DoesNotContain(stick.Cast<Transform>(), child => child.gameObject.activeSelf);
			Vector3 ahead = Vector3.Scale(Game.Camera.CameraController.instance.cameraForward, new Vector3(1, 0, 1)).normalized;

			Input.HoldKey(KeyCode.W);
			AppJobs.Host.Step();
			Assert.Equal(1, motion.speedFactor);
			Assert.True(Vector3.Distance(ahead, motion.moveDirection) < 0.01f, motion.moveDirection.ToString());
			Input.ReleaseKey(KeyCode.W);
			AppJobs.Host.Step();
			Assert.Equal(0, motion.speedFactor);
		}
	}

	[Collection("Engine")]
	public class KeyboardJobProcessTests
	{
		[Fact]
		public void TheKeyboardJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(KeyboardJobTests));
		}
	}
}
