/*
 * Keeps the private actor field and the actor's component list in step: the actor setter acts only
 * on a real change, ChangeActor leaves the old actor before joining the new one, and the component
 * detaches when either the engine object or the actor is destroyed.
 */
using UnityEngine;

namespace Game.Actor
{
    /// <summary>
    /// An engine component that is part of an actor: setting actor links it into that actor's
    /// component list; it leaves the actor when destroyed.
    /// </summary>
    public class BehaviourActorComponent : MonoBehaviour, IActorComponent
    {
        private IActor _actor;

        public IActor actor
        {
            get { return _actor; }
            set
            {
                // Assigning the current actor again does nothing, so one actor never gets this
                // component added twice.
                if (value != _actor)
                    ChangeActor(value);
            }
        }

        /// <summary>
        /// Neighbour links in the actor's component list; this class exposes them but never sets
        /// them.
        /// </summary>
        public IActorComponent nextComponent { get; set; }

        public IActorComponent prevComponent { get; set; }

        protected virtual void OnDestroy()
        {
            if (_actor != null)
                RemoveComponent();
        }

        protected virtual void ChangeActor(IActor newActor)
        {
            if (_actor != null)
                RemoveComponent();
            if (newActor != null)
                AddComponent(newActor);
        }

        protected virtual void AddComponent(IActor actor)
        {
            // The field is set before Actor.AddComponent runs, so the component already reports
            // its new actor during that call.
            _actor = actor;
            Actor.AddComponent(this);
        }

        protected virtual void RemoveComponent()
        {
            // Removal runs while the field still holds the old actor; it is cleared only
            // afterwards.
            Actor.RemoveComponent(this);
            _actor = null;
        }

        public virtual void OnActorStart() { }

        public virtual void OnActorActivate() { }

        public virtual void OnActorDeactivate() { }

        public virtual void OnActorDestroy()
        {
            // Either this or OnDestroy may run first; the null check turns the later one into a
            // no-op.
            if (_actor != null)
                RemoveComponent();
        }
    }
}
