/*
 * Links a component's enabled state to a MutatorsController: InjectController registers the
 * component and gives it a fresh id and an empty mutator list, subclasses fill the list in
 * InitializeMutators, and enabling or disabling the component asks the controller to apply or
 * revert it. Unity calls OnEnable before Start, so a component that gets its controller later has
 * its first toggle ignored, and Start then makes the tracked state match enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Mutator {
    public class BaseMutatorComponent : MonoBehaviour
    {
        protected MutatorsController _mutatorsController;
        protected Guid _id;
        protected bool _active;
        protected List<Mutator> _mutators;

        private bool active {
            get { return _active; }
            set
            {
                // With no controller yet the flag stays unchanged, so Start can still apply later;
                // the equality check stops a repeated enable or disable from applying or reverting
                // twice.
                if (_mutatorsController == null || _active == value)
                    return;
                _active = value;
                if (_active)
                    _mutatorsController.ApplyMutatorComponent(this);
                else
                    _mutatorsController.RevertMutatorComponent(this);
            }
        }

        public Guid id { get { return _id; } }

        public List<Mutator> mutators { get { return _mutators; } }

        protected virtual void Start()
        {
            if (enabled != active)
                active = enabled;
        }


        private void OnEnable()
        {
            active = true;
        }


        private void OnDisable()
        {
            active = false;
        }


        public void InjectController(MutatorsController mutatorController)
        {
            _mutatorsController = mutatorController;
            // Each call replaces the id and the mutator list, so any mutators built before a
            // second injection are dropped.
            _id = Guid.NewGuid();
            _mutators = new List<Mutator>();
            _mutatorsController.AddMutatorComponent(this);
        }


        public virtual void InitializeMutators()
        {
        }
    }
}
