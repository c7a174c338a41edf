/*
 * Looks up the UI state controller for a state id by scanning the pair array in order.
 */
using GameUI.Gameplay.Abilities.States;

namespace GameUI.Gameplay.Abilities
{
    public static class AbilityUiExtensions
    {
        public static AbilityUiStateController GetStateController(this IdAbilityStateControllerPair[] pairs, string id)
        {
            if (pairs == null)
            {
                return null;
            }

            for (var i = 0; i < pairs.Length; i++)
            {
                var pair = pairs[i];
                if (pair == null)
                {
                    continue;
                }

                // The first pair with an equal id wins, compared with exact, case-sensitive string
                // equality. The result is null for a null array, no match, or a matched pair whose
                // controller is unset.
                if (pair.Id == id)
                {
                    return pair.AbilityStateController;
                }
            }

            return null;
        }
    }
}
