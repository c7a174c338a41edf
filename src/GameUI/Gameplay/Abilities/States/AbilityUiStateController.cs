/*
 * Base UI for one ability state. It keeps the owning controller so that buttons inside the state's
 * object reach the ability's action.
 */
using Game.Abilities.States;
using UnityEngine;

namespace GameUI.Gameplay.Abilities.States
{
    public class AbilityUiStateController : MonoBehaviour
    {
        private AbilityCustomizableController _abilityController;


        public void OnClick()
        {
            if (_abilityController != null)
            {
                _abilityController.OnClick();
            }
        }

        /// <summary>
        /// Overrides call this first so that clicks are forwarded.
        /// </summary>
        public virtual void Init(AbilityCustomizableController abilityController, AbilityState state)
        {
            _abilityController = abilityController;
        }
    }
}
