// The project's Tags & Layers and Input settings, which the engine reads before any script runs: the
// user layers and tags the code names (LayerMask.NameToLayer/GetMask, FindGameObject(s)WithTag), and
// the input manager's named buttons, key axes and mouse axes the keyboard controls read
// (Input.GetButton*, GetAxis). The layer numbers are this build's choice (user layers from 8, in the
// order the code names them).
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static class ProjectSettings
	{
		public static readonly IDictionary<int, string> Layers = new Dictionary<int, string>
		{
			{ 8, "Team0" },
			{ 9, "Team1" },
			{ 10, "EnergyShieldTeam0" },
			{ 11, "EnergyShieldTeam1" },
			{ 12, "PhysicalShieldTeam0" },
			{ 13, "PhysicalShieldTeam1" },
			{ 14, "NoShadow" },
			{ 15, "NearShadows" },
			{ 16, "MiddleShadows" },
			{ 17, "FarShadows" },
			{ 18, "Offscreen" },
		};

		public static readonly string[] Tags = { "LockableButton", "SnapshotAgent" };

		/// <summary>The key of each named button the keyboard controls read.</summary>
		public static readonly IDictionary<string, KeyCode> Buttons = new Dictionary<string, KeyCode>
		{
			{ "SelectNextLocked", KeyCode.Tab },
			{ "Menu", KeyCode.Escape },
		};

		/// <summary>The key of each axis read from a key (1 while it is held).</summary>
		public static readonly IDictionary<string, KeyCode> KeyAxes = new Dictionary<string, KeyCode>
		{
			{ "Ability", KeyCode.Space },
		};

		/// <summary>The axes that read the mouse's X movement, each with its sensitivity (the input manager's default).</summary>
		public static readonly IDictionary<string, float> MouseXAxes = new Dictionary<string, float>
		{
			{ "Mouse X", 0.1f },
		};

		/// <summary>Hands the settings to the engine stand-in.</summary>
		public static void Apply()
		{
			LayerMask.SetProjectLayers(Layers);
			GameObject.SetProjectTags(Tags);
			Input.SetProjectInput(Buttons, KeyAxes, MouseXAxes);
		}
	}
}
