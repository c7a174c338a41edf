using Game.Common;
using UnityEngine;

namespace Game.Actor
{
    /// <summary>
    /// An engine component that is part of an actor: on Awake it joins the actor found on its
    /// object or its parents (unless that actor is already destructed), and leaves it on destroy.
    /// </summary>
    public class BehaviourActorComponent : MonoBehaviour, IActorComponent
    {
        private IActor _actor;

        public IActor actor
        {
            get { return _actor; }
            set
            {
                if (value != _actor)
                    ChangeActor(value);
            }
        }

        public IActorComponent nextComponent { get; set; }

        public IActorComponent prevComponent { get; set; }

        protected virtual void Awake()
        {
            if (_actor != null)
                return;
            var owner = Iface.FindIface<IActor>(gameObject) ?? GetComponentInParent<Actor>();
            if (owner != null && owner.actorState != ActorState.Destructed)
                actor = owner;
        }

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
            _actor = actor;
            Actor.AddComponent(this);
        }

        protected virtual void RemoveComponent()
        {
            Actor.RemoveComponent(this);
            _actor = null;
        }

        public virtual void OnActorStart() { }

        public virtual void OnActorActivate() { }

        public virtual void OnActorDeactivate() { }

        public virtual void OnActorDestroy()
        {
            if (_actor != null)
                RemoveComponent();
        }
    }
}
