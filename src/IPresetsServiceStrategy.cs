/*
 * Preset rules: react to a selection and check whether switching is allowed.
 */
using BattleMechs.Client;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Message;
using Game.UI;
using UnityEngine;
using Game;

public interface IPresetsServiceStrategy
{
	void OnPresetSelected();
	bool CanSwitchToPreset(int index);
	bool PresetSwitchUnlocked();
}
