/*
 * Names the two kinds of ability timing: active duration and cooldown.
 */
namespace Game.Abilities
{
    public enum AbilityStateWithDurationType
    {
        Duration,
        Cooldown,
    }
}
