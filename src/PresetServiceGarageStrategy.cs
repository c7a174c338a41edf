/*
 * Garage strategy: switching is never locked and OnPresetSelected does nothing, so only
 * availability and the index range decide.
 */
using Scripts.Utils;

public class PresetServiceGarageStrategy : IPresetsServiceStrategy
{
    public void OnPresetSelected()
    {
    }

    public bool CanSwitchToPreset(int index)
    {
        return Player.PresetsServerData.Available && index.InListRange(Player.ServerPlayerData.HangarPresetsCount);
    }

    public virtual bool PresetSwitchUnlocked()
    {
        return true;
    }
}
