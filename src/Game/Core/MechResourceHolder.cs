/*
 * Gathers an actor, its configurator, its equipment and the equipment configurators as each
 * finishes loading, then hands the actor over once all are done. The actor stays inactive until
 * OnAllFinished, and any part arriving after release is destroyed at once. Configurators are
 * treated as intermediate objects: they are destroyed after OnLoaded has run, or on an early
 * Release. OnAllFinished reparents the container GameObject under the actor, drops its references
 * to the actor and equipment so the closing Release leaves them alive, and releases the child
 * holders.
 */
using System;
using System.Collections.Generic;
using Game.Actor;
using Game.Equipment;
using Scripts.Utils;
using UnityEngine;

namespace Game.Core
{
    public class MechResourceHolder : SimpleHolder
    {
        private Configurator _mechConfigurator;
        private Actor.Actor _mech;
        private readonly List<Equipment.Equipment> _equipment = new List<Equipment.Equipment>();
        private readonly List<Configurator> _equipmentConfigurators = new List<Configurator>();

        private readonly List<ResourceHolder> _childs = new List<ResourceHolder>();

        public event Action<IActor> OnLoaded;
        public GameObject ResourcesHolderGameObject { get; private set; }


        public MechResourceHolder(string id)
        {
            ResourcesHolderGameObject = new GameObject("ResourceHolder" + id);
        }

        public void OnMechLoaded(IActor iactor)
        {
            // Only the concrete Actor type is kept; null and any other IActor implementation are
            // ignored.
            var actor = iactor as Actor.Actor;
            if (actor != null && !DestroyIfReleased(actor.root.gameObject))
            {
                _mech = actor;
                _mech.root.gameObject.SetActive(false);
            }
        }

        public void OnConfiguratorLoaded(Configurator conf)
        {
            if (conf != null && !DestroyIfReleased(conf.gameObject))
            {
                _mechConfigurator = conf;
            }
        }

        public void OnEquipLoaded(IEquipment iEquip)
        {
            var equip = iEquip as Equipment.Equipment;
            if (equip != null && !DestroyIfReleased(equip.root.gameObject))
            {
                _equipment.Add(equip);
            }
        }

        public void OnEquipConfigLoaded(Configurator equipConfigurator)
        {
            if (equipConfigurator != null && !DestroyIfReleased(equipConfigurator.gameObject))
            {
                _equipmentConfigurators.Add(equipConfigurator);
            }
        }

        public void OnAllFinished()
        {
            var actor = _mech;
            if (actor != null)
            {
                actor.root.gameObject.SetActive(true);
                ResourcesHolderGameObject.transform.SetParent(actor.root);
            }
            ResourcesHolderGameObject = null;
            _equipment.Clear();
            _mech = null;

            // Handlers run before CleanupIntermediates, so the mech and equipment configurator
            // objects still exist during the callback.
            OnLoaded.SafeInvoke(actor);

            // Release repeats this through CleanupAll; that second call finds empty lists and a
            // null configurator and does nothing.
            CleanupIntermediates();

            Release();
        }

        public override void Release()
        {
            CleanupAll();

            // Child holders are released only after this holder's own objects have been destroyed.
            for (int i = 0; i < _childs.Count; i++)
            {
                _childs[i].SafeRelease();
            }
            base.Release();
        }

        public void AddChildHolder(ResourceHolder holder)
        {
            if (IsReleased)
            {
                holder.Release();
            }
            else if (holder != null)
            {
                _childs.Add(holder);
            }
        }

        bool DestroyIfReleased(GameObject go)
        {
            if (_isReleased)
            {
                go.SafeDestroy();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Null entries are skipped, and the references are emptied afterwards so a repeated call
        /// is harmless.
        /// </summary>
        private void CleanupIntermediates()
        {
            for (int ec = 0; ec < _equipmentConfigurators.Count; ec++)
            {
                if (_equipmentConfigurators[ec] != null)
                {
                    _equipmentConfigurators[ec].gameObject.SafeDestroy();
                }
            }

            if (_mechConfigurator != null)
            {
                _mechConfigurator.gameObject.SafeDestroy();
            }
            _equipmentConfigurators.Clear();
            _mechConfigurator = null;
        }

        private void CleanupAll()
        {
            CleanupIntermediates();

            ResourcesHolderGameObject.SafeDestroy();
            if (_mech != null && _mech.root != null)
            {
                _mech.root.gameObject.SafeDestroy();
                _mech = null;
            }

            for (int e = 0; e < _equipment.Count; e++)
            {
                if (_equipment[e] != null && _equipment[e].root != null)
                {
                    _equipment[e].root.gameObject.SafeDestroy();
                }
            }
            _equipment.Clear();
        }
    }
}
