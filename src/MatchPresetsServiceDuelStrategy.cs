
/// <summary>
/// Duel variant: a switch is allowed only while selection is still open and
/// DuelManager.HasValidDuel is true, with no index check here.
/// </summary>
public class MatchPresetsServiceDuelStrategy : MatchPresetsServiceRegularStrategy
{
    public override bool CanSwitchToPreset(int index)
    {
        if (!PresetSwitchUnlocked())
        {
            return false;
        }

        return DuelManager.HasValidDuel;
    }
}
