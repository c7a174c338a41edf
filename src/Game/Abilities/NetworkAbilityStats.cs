/*
 * Holds duration and cooldown multipliers, both starting at 1.
 */
namespace Game.Abilities
{
    public class NetworkAbilityStats
    {
        public float DurationModificator = 1.0f;
        public float CooldownModificator = 1.0f;
    }
}
