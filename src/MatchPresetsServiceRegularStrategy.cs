/*
 * Match strategy that allows switching until OnPresetSelected is called. After that,
 * PresetSwitchUnlocked and CanSwitchToPreset return false for the rest of this instance's life,
 * because the flag is never cleared.
 */
using Scripts.Utils;

public class MatchPresetsServiceRegularStrategy : IPresetsServiceStrategy
{
    private bool _presetSelected;

    public void OnPresetSelected()
    {
        _presetSelected = true;
    }

    public virtual bool CanSwitchToPreset(int index)
    {
        if (!PresetSwitchUnlocked())
        {
            return false;
        }

        // Switching also requires presets to be available and the index to pass InListRange
        // against the hangar preset count.
        return Player.PresetsServerData.Available && index.InListRange(Player.ServerPlayerData.HangarPresetsCount);
    }

    public bool PresetSwitchUnlocked()
    {
        return !_presetSelected;
    }
}
