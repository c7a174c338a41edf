// The battle's own views and controls (DESIGN.md "Engine content"), made by the one builder
// (GameHost.Content.Builder.cs) in the battle UI: the pause menu, the change mech, leave and exit
// confirmations, the spectator, connection, busy and active buffs views (each makes and registers its
// presenter as it wakes), the menu button that opens the pause menu, the spawn panel's buttons and
// presets row, the look pad's drag, the move stick's knob, the cameras that draw the mech pictures
// and the battle tutorial's hints. The table holds only what the code cannot tell: the editor's
// links of the buttons, the slider and the animation events, and the values a control needs.
using System;
using System.Linq;
using UnityEngine;

namespace Host
{
	public sealed partial class GameHost
	{
		private static void RegisterViews()
		{
			var ui = Resources.Load<GameObject>("UI/GameplayUI").GetComponent<GameplayUI>();
			// The menu button opens the pause menu, whose slider sets the look sensitivity.
			SetPath(ui, "_menuButton", new Handler("ShowPause"));
			BattleView(ui, "GameUI.BattleMenuView", new[] { "OnLeaveButtonClick", "OnCloseButtonClick" },
				("_changeMechButton", new Handler("OnChangeMechButtonClick")), ("_sensivity.onValueChanged", new Handler("OnSensivitySliderChange")));
			foreach (string confirmation in new[] { "BattleChangeMechConfirmView", "BattleLeaveConfirmView", "BattleExitConfirmView", "BattleExitNoobConfirmView" })
				BattleView(ui, "GameUI." + confirmation, new[] { "OnOkButtonClick", "OnCancelButtonClick" });
			BattleView(ui, "GameUI.SpectatorView", new[] { "OnLeftButtonClick", "OnRightButtonClick", "OnLeaveButtonClick" });
			BattleView(ui, "GameUI.BattleConnectionView", new string[0], ("_button", new Handler("OnOkButtonClick")));
			BattleView(ui, "BusyMessageView", new[] { "OnOkButtonClick" });
			// The active buffs view lists a row for each buff, copied from its first.
			BattleView(ui, "GameUI.ActiveBuffsView", new[] { "OnCancelButtonClick" }, ("_initial", new Part("GameUI.ActiveBuffsListElement")));
			var spawnPanel = ui.GetComponentInChildren<SpawnPanel>(true);
			SetPath(spawnPanel, "_activeBuffsButton", new Handler("OnActiveBuffsClick"));
			SetPath(spawnPanel, "_cancelButton", new Handler("OnCancelClick"));
			// Its spawn point button goes back to the map to change the point; the map's close
			// button cancels the spawn.
			SetPath(spawnPanel, "_selectPointButton", new Handler("OnChangePointClick"));
			SetPath(ui.GetComponentInChildren<MapPanelView>(true), "_closeGameObject", new Handler("OnCancelClick"));
			// Its presets row: a battle preset button for each preset of the garage, a click
			// choosing it.
			SetPath(spawnPanel, "_presetsPanel._buttons", Enumerable.Repeat(new Part("GameUI.Presets.PresetChooseBattleButton", ("gameObject", new Handler("OnSelected"))), 3).ToArray());

			// The look pad eases to a drag's move, which turns the camera; the move stick's knob
			// follows the stick.
			SetPath(ui.GetComponentInChildren<WeaponLookPad>(true), "_dragDeltaLerpFactor", 0.5f);
			var stick = ui.GetComponentInChildren<Game.UI.MoveJoystick>(true);
			Built(BlankChild(stick.gameObject, "Knob"), "Game.UI.VirtualJoystickPointer", ("_joystick", stick));

			// The cameras that draw the mech pictures are the shadow renderer's while they draw.
			foreach (GameUI.CaptureEnvironment capture in _prefabs.GetComponentsInChildren<GameUI.CaptureEnvironment>(true))
				Built(capture.cam.gameObject, "ShadowCamera");

			// The battle tutorial's hint for each step, and its animations: the one switching the
			// hint's text and the one hiding the board, with the events the controller handles.
			foreach (string[] tutorial in new[] { new[] { "UI/Tutorial", "TutorialController" }, new[] { "UI/TutorialGameroom", "TutorialControllerGameroom" } })
			{
				Component root = Resources.Load<GameObject>(tutorial[0]).GetComponent(tutorial[1]);
				foreach (object step in (Array)ValueAt(root, "_steps"))
					Set(step, "hintLocKey", "combat/tutor_" + ValueAt(step, "action").ToString().ToLowerInvariant());
				var animation = root.GetComponent<Animation>();
				animation.clip = Clip("TutorialTextAnimation", "SetHintText", "TextAnimationFinished");
				animation.clip = Clip("TutorialHideAnimation", "HideAnimationFinished");
			}
		}

		// A view of the battle UI holding the class with the values given, and a button for each of its handlers.
		private static void BattleView(Component ui, string className, string[] clicks, params (string Field, object Value)[] values)
		{
			Clicks(Built(BlankChild(ui.gameObject, className.Substring(className.LastIndexOf('.') + 1)), className, values), clicks);
		}

		// An animation clip sending the messages as its events.
		private static AnimationClip Clip(string name, params string[] messages)
		{
			return new AnimationClip { name = name, events = Array.ConvertAll(messages, message => new AnimationEvent { functionName = message }) };
		}
	}
}
