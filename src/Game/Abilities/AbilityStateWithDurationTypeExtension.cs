/*
 * Gives the multiplier that a mech's stats apply to an ability time of a given kind. Cooldowns
 * scale by the AbilityCooldown stat, while durations and any other value stay at 1.
 */
using Game.Actor.Components;

namespace Game.Abilities
{
    public static class AbilityStateWithDurationTypeExtension
    {
        public static float GetModificator(this MechStatsComponent component, AbilityStateWithDurationType type)
        {
            float modificator = 1;
            switch (type)
            {
                case AbilityStateWithDurationType.Duration: break;
                case AbilityStateWithDurationType.Cooldown: modificator = component.Stats.AbilityCooldown; break;
            }
            return modificator;
        }
    }
}
