using System;
using System.IO;
using System.Linq;
using Game.Match;
using Game.UI;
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
		// The match jobs' garage, whose HUD settings have the player's target lock on.
		private static void Replies()
		{
			MatchJobTests.GarageReplies();
			foreach (string file in new[] { "garagewithtypes2.xml", "garage2.xml" })
				File.WriteAllText(Path.Combine(AppJobs.Replies, file), File.ReadAllText(Path.Combine(AppJobs.Replies, file)).Replace("<BooleanConfig />", HudJobTests.LockOnTarget));
		}

		// The player's mech in a running bot match with at least the seconds given to run.
		private static Mech Spawned(float seconds = 5)
		{
			AppJobs.BootMenu(Replies, keyboard: true);
			KOHBotMatch match = MatchJobTests.StartedBotMatch(seconds);
			Assert.True(RunUntil(() => match.matchState == MatchState.InProgress), Log);
			Mech player = MatchJobTests.SpawnedPlayer();
			AppJobs.Host.Step();
			return player;
		}

		// The battle camera's turn to the right (its yaw's change, in degrees; left is below 0) in
		// each of the frames given, as they run.
		private static float[] Turns(int frames)
		{
			var camera = (Game.Camera.ThirdPersonCameraController)Game.Camera.CameraController.instance;
			var turns = new float[frames];
			for (int frame = 0; frame < frames; frame++)
			{
				float yaw = camera.yaw;
				AppJobs.Host.Step();
				turns[frame] = Mathf.DeltaAngle(yaw, camera.yaw);
			}
			return turns;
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

		// The player holds the right arrow: the camera turns right in every frame it is held, and
		// stops once it is released; the left arrow turns it left.
		[AppJob]
		public void TheArrowKeysTurnTheCameraWhileHeldAndTheirReleaseStopsIt()
		{
			Spawned();
			Input.HoldKey(KeyCode.RightArrow);
			float[] held = Turns(3);
			Input.ReleaseKey(KeyCode.RightArrow);
			float[] released = Turns(2);
			Input.HoldKey(KeyCode.LeftArrow);
			float left = Turns(1)[0];
			Input.ReleaseKey(KeyCode.LeftArrow);
			AppJobs.Host.Step();

			Assert.All(held, turn => Assert.True(turn > 0, string.Join(" ", held)));
			Assert.All(released, turn => Assert.Equal(0, turn));
			Assert.True(left < 0, left.ToString());
		}

		// The player leaves the mouse resting at the screen's centre and the camera holds still;
		// moving it right turns the camera right with the move, and back left; the mouse resting at
		// the screen's left edge keeps turning it left, at the right edge right.
		[AppJob]
		public void TheMousesMoveAndItsRestAtAScreenEdgeTurnTheCameraAndItsRestAtTheCentreNot()
		{
			Spawned();
			var centre = new Vector2(Screen.width / 2, Screen.height / 2);
			Input.MoveMouse(centre);
			AppJobs.Host.Step();
			float[] atCentre = Turns(3);
			Input.MoveMouse(centre + new Vector2(20, 0));
			float right = Turns(1)[0];
			Input.MoveMouse(centre);
			float left = Turns(1)[0];
			Input.MoveMouse(new Vector2(0, centre.y));
			float[] atLeft = Turns(3).Skip(1).ToArray();
			Input.MoveMouse(new Vector2(Screen.width - 1, centre.y));
			float[] atRight = Turns(3).Skip(1).ToArray();
			Input.MoveMouse(centre);
			AppJobs.Host.Step();

			Assert.All(atCentre, turn => Assert.Equal(0, turn));
			Assert.True(right > 0, right.ToString());
			Assert.True(left < 0, left.ToString());
			Assert.All(atLeft, turn => Assert.True(turn < 0, string.Join(" ", atLeft)));
			Assert.All(atRight, turn => Assert.True(turn > 0, string.Join(" ", atRight)));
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
