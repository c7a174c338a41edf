using Game.Common;
using Game.Damage;
using UnityEngine;

namespace Game.Actor
{
    /// <summary>
    /// Base of every actor on the scene. Components link themselves into the actor's list through
    /// Actor.AddComponent; Start runs OnActorStart and then OnActorActivate on each of them,
    /// destruction of the actor's damage controller deactivates them, and OnDestroy ends them.
    /// </summary>
    public class Actor : MonoBehaviour, IActor, Game.Common.IEntity
    {
        private IDamageController _lifeDamageController;

        public ActorState actorState { get; private set; }

        public IActorComponent headComponent { get; set; }

        public IActorComponent currentComponent { get; set; }

        public Transform root
        {
            get { return this == null ? null : transform; }
        }

        public Vector3 position
        {
            get { return transform.position; }
        }

        protected virtual void Awake()
        {
            actorState = ActorState.NotStarted;
        }

        /// <summary>
        /// Called by the match after placing the actor and also by the engine; the actor starts
        /// only once.
        /// </summary>
        public void Start()
        {
            if (actorState == ActorState.NotStarted)
                StartActor();
        }

        protected virtual void StartActor()
        {
            actorState = ActorState.Starting;
            for (currentComponent = headComponent; currentComponent != null; )
            {
                var component = currentComponent;
                currentComponent = component.nextComponent;
                component.OnActorStart();
            }

            Activate();
            // After the components' own handlers, which see the actor still active.
            _lifeDamageController = Iface.FindIface<IDamageController>(this);
            if (_lifeDamageController != null)
                _lifeDamageController.DestructedEvent += OnDestructed;
        }

        private void Activate()
        {
            actorState = ActorState.Active;
            for (currentComponent = headComponent; currentComponent != null; )
            {
                var component = currentComponent;
                currentComponent = component.nextComponent;
                component.OnActorActivate();
            }
        }

        private void Deactivate(ActorState newState)
        {
            actorState = newState;
            for (currentComponent = headComponent; currentComponent != null; )
            {
                var component = currentComponent;
                currentComponent = component.nextComponent;
                component.OnActorDeactivate();
            }
        }

        private void OnDestructed(IDamageController damageController, DamageInfo damageInfo)
        {
            UnsubscribeDestruction();
            if (actorState == ActorState.Active)
                Deactivate(ActorState.Destructed);
            else
                actorState = ActorState.Destructed;
        }

        private void UnsubscribeDestruction()
        {
            if (_lifeDamageController != null)
            {
                _lifeDamageController.DestructedEvent -= OnDestructed;
                _lifeDamageController = null;
            }
        }

        protected virtual void OnDestroy()
        {
            UnsubscribeDestruction();
            if (actorState == ActorState.Active)
                Deactivate(ActorState.Inactive);
            for (currentComponent = headComponent; currentComponent != null; )
            {
                var component = currentComponent;
                currentComponent = component.nextComponent;
                component.OnActorDestroy();
            }
            actorState = ActorState.Destructed;
        }

        /// <summary>
        /// Links the component at the end of its actor's list; a component joining an actor that
        /// already runs is started and activated at once.
        /// </summary>
        public static void AddComponent(IActorComponent component)
        {
            IActor owner = component.actor;
            if (owner == null)
                return;

            component.nextComponent = null;
            component.prevComponent = null;
            IActorComponent last = owner.headComponent;
            if (last == null)
            {
                owner.headComponent = component;
            }
            else
            {
                while (last.nextComponent != null)
                    last = last.nextComponent;
                last.nextComponent = component;
                component.prevComponent = last;
            }

            if (owner.actorState == ActorState.Active)
            {
                component.OnActorStart();
                if (component.actor == owner)
                    component.OnActorActivate();
            }
        }

        /// <summary>
        /// Unlinks the component; an iteration over the list in progress moves past it.
        /// </summary>
        public static void RemoveComponent(IActorComponent component)
        {
            IActor owner = component.actor;
            if (owner == null)
                return;

            if (owner.currentComponent == component)
                owner.currentComponent = component.nextComponent;

            if (component.prevComponent != null)
                component.prevComponent.nextComponent = component.nextComponent;
            else if (owner.headComponent == component)
                owner.headComponent = component.nextComponent;

            if (component.nextComponent != null)
                component.nextComponent.prevComponent = component.prevComponent;

            component.nextComponent = null;
            component.prevComponent = null;
        }
    }
}
