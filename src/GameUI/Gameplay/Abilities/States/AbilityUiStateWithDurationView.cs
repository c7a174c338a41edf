/*
 * Passes a maximum and a current value to every delegate in its array.
 */
using UnityEngine;
using GameUI.Tools.ValueViewDelegates;

namespace GameUI.Gameplay.Abilities.States
{
    public class AbilityUiStateWithDurationView : MonoBehaviour
    {
        [SerializeField] private ValueViewDelegate[] _durationViewDelegates;

        public void SetDuration(float duration)
        {
            _durationViewDelegates.SetMax(duration);

        }

        public void SetTimeRemaining(float remaining)
        {
            _durationViewDelegates.SetCurrent(remaining);
        }
    }
}
