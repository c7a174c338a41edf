/*
 * Collects the parts of one hangar mech as they finish loading and hands them over together. While
 * loading, the mech root is kept inactive and each equipment piece is recorded; a part arriving
 * after the holder was released is destroyed at once instead. OnAllFinished reactivates the mech,
 * moves the container GameObject under it, drops its own references so the following Release
 * leaves them alive, raises OnLoaded and then releases itself and its child holders. A Release
 * before that point destroys everything collected so far.
 */
using System;
using System.Collections.Generic;
using Game.Common;
using Game.Equipment;
using Scripts.Utils;
using UnityEngine;

namespace Game.Core
{
    public class HangarMechResourceHolder : SimpleHolder
    {
        private IHasRoot _resourceWithRoot;
        private readonly List<Equipment.Equipment> _equipment = new List<Equipment.Equipment>();
        private readonly List<ResourceHolder> _childs = new List<ResourceHolder>();

        public event Action<IHasRoot> OnLoaded;
        public GameObject ResourcesHolderGameObject { get; private set; }

        public HangarMechResourceHolder(string id)
        {
            ResourcesHolderGameObject = new GameObject("HangarMechResourceHolder" + id);
        }

        public void OnMechLoaded(IHasRoot resourceWithRoot)
        {
            if(resourceWithRoot == null || DestroyIfReleased(resourceWithRoot.root.gameObject)) return;

            _resourceWithRoot = resourceWithRoot;
            _resourceWithRoot.root.gameObject.SetActive(false);
        }

        public void OnEquipLoaded(IEquipment iEquip)
        {
            var equip = iEquip as Equipment.Equipment;
            if (equip != null && !DestroyIfReleased(equip.root.gameObject))
            {
                _equipment.Add(equip);
            }
        }

        public void OnAllFinished()
        {
            // Fields are cleared before Release because CleanupAll destroys whatever they still
            // reference; the mech survives only because it is dropped here.
            var actor = _resourceWithRoot;
            if (actor != null)
            {
                actor.root.gameObject.SetActive(true);
                ResourcesHolderGameObject.transform.SetParent(actor.root);
            }
            ResourcesHolderGameObject = null;
            _equipment.Clear();
            _resourceWithRoot = null;

            // Handlers receive null when no mech was loaded.
            OnLoaded.SafeInvoke(actor);

            Release();
        }

        public override void Release()
        {
            CleanupAll();

            foreach (var childHolder in _childs)
            {
                childHolder.SafeRelease();
            }

            base.Release();
        }

        public void AddChildHolder(ResourceHolder holder)
        {
            // After release a newly added child holder is released immediately instead of being
            // stored.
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

        private void CleanupAll()
        {
            ResourcesHolderGameObject.SafeDestroy();
            if (_resourceWithRoot != null && _resourceWithRoot.root != null)
            {
                _resourceWithRoot.root.gameObject.SafeDestroy();
                _resourceWithRoot = null;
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
