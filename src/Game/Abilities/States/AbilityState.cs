/*
 * Base for one step of a NetworkAbilityCustomizable: it holds an id and a list of ability
 * components and forwards each lifecycle call to all of them in array order. The owning ability
 * calls Init once, then SetActivateTime followed by Activate on entry and Deactivate on exit. Stop
 * is used when the actor deactivates. Subclasses decide transitions, with InternalUpdateState for
 * the state's own trigger and UpdateState for a click.
 */
using Game.Abilities.Components;
using UnityEngine;

namespace Game.Abilities.States
{
    public abstract class AbilityState : MonoBehaviour
    {
        [SerializeField]
        string _id;

        public string Id
        {
            get { return _id; }
        }

        [SerializeField]
        protected AbilityComponent[] _components;

        protected NetworkAbilityCustomizable _ability;
        protected float _activateTime;

        public virtual void Init(NetworkAbilityCustomizable ability)
        {
            _ability = ability;

            for (int i = 0; i < _components.Length; ++i)
            {
                _components[i].Init(ability);
            }
        }

        public void OnBeforeStartAbility(ref bool isStartDenied)
        {
            // Stops at the first component that denies the start.
            for (int i = 0; i < _components.Length && !isStartDenied; ++i)
            {
                _components[i].OnBeforeStartAbility(ref isStartDenied);
            }
        }

        public virtual void Activate()
        {
            for (int i = 0; i < _components.Length; ++i)
            {
                _components[i].Activate();
            }
        }

        public virtual void Deactivate()
        {
            for (int i = 0; i < _components.Length; ++i)
            {
                _components[i].Deactivate();
            }
        }

        public virtual void Stop()
        {
            for (int i = 0; i < _components.Length; ++i)
            {
                _components[i].Stop();
            }
        }

        public void SetActivateTime(float changeStateTime)
        {
            _activateTime = changeStateTime;
        }

        protected abstract void InternalUpdateState();

        public abstract void UpdateState();
    }
}
