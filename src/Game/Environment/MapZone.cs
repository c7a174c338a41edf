/*
 * A trigger volume that keeps the set of actors inside it and raises actorEnter and actorExit. A
 * collider is mapped to an actor through its root game object, and colliders without one are
 * ignored.
 */
using System;
using System.Collections.Generic;
using Game.Actor;
using Game.Common;
using UnityEngine;

namespace Game.Environment
{
    public class MapZone : Actor.Actor
    {
        [SerializeField] private string _id;

        private readonly HashSet<IActor> _actors = new HashSet<IActor>();

        public event Action<MapZone, IActor> actorEnter;
        public event Action<MapZone, IActor> actorExit;

        public string Id
        {
            get { return _id; }
        }

        public bool HasActor(IActor actor)
        {
            return _actors.Contains(actor);
        }

        private void OnTriggerEnter(Collider collider)
        {
            var actor = Iface.FindIface<IActor>(collider.transform.root.gameObject);
            if (actor == null)
            {
                return;
            }

            // HashSet.Add returns false for an actor already inside, so a second collider of the
            // same actor raises no second actorEnter.
            if (_actors.Add(actor) && actorEnter != null)
            {
                actorEnter(this, actor);
            }
        }

        private void OnTriggerExit(Collider collider)
        {
            var actor = Iface.FindIface<IActor>(collider.transform.root.gameObject);
            if (actor == null)
            {
                return;
            }

            // Likewise, actorExit fires only if the actor was in the set.
            if (_actors.Remove(actor) && actorExit != null)
            {
                actorExit(this, actor);
            }
        }
    }
}
