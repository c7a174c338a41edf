/*
 * Base for boolean conditions: subclasses call ChangeState, and Changed fires only when the value
 * actually flips.
 */
using Scripts.Utils;
using UnityEngine;

namespace Game.Abilities.ListeningComponents
{
    public abstract class ConditionListener : MonoBehaviour
    {
        public bool IsTurnedOn { get; private set; }

        public event System.Action Changed;

        protected void ChangeState(bool isTurnedOn)
        {
            if (isTurnedOn == IsTurnedOn)
            {
                return;
            }

            IsTurnedOn = isTurnedOn;
            Changed.SafeInvoke();
        }
    }
}
