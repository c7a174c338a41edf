/*
 * Keeps a combined mesh built from an actor's root and from the roots of whatever equipment sits
 * in its slots. Awake fills mesh references from MechBinds and binds to the owning actor, which
 * registers this object as an actor component. OnActorStart then attaches the actor root and each
 * equipped item, and EquipmentChanged detaches removed items and attaches added ones as the slots
 * change. RemoveComponent undoes both the subscription and the registration; it runs on destroy,
 * on actor destruction and on actor change.
 */
using Game.Actor;
using Game.Common;
using Game.Equipment;
using Game.MeshTools;
using Game.Utils;
using UnityEngine;

namespace Game.ActorTools
{
    [AddComponentMenu("Game/Actor/Actor Equipment Mesh Controller")]
    public class ActorEquipmentMeshController : CombinedMeshController, IActorComponent, IInitialSetup, IActorDependent, IActorRelated
    {
        private IActor _actor;
        private IEquipmentSlotCollection _equipmentSlotCollection;

        protected override void Start() { }

        protected override void Awake()
        {
            // Attachment is limited to the default layer and the layers of teams 0 and 1;
            // InitialSetup sets the same mask.
            _attachLayerMask = TeamLayerUtils.DefaultLayerMask | TeamLayerUtils.GetTeamMask(0) | TeamLayerUtils.GetTeamMask(1);
            var mechBind = MechBinds.GetMechBinds(gameObject);
            UpdateBinds(mechBind);

            base.Awake();

            Init();

            IActor ownerActor = Iface.FindIface<IActor>(gameObject);
            // Binding goes through the actor setter, which registers the component; an owner that
            // is already destructed is not bound.
            if (ownerActor != null && ownerActor.actorState != ActorState.Destructed)
                actor = ownerActor;
        }

        /// <summary>
        /// Serialized references take precedence: each bind is copied only into a field that is
        /// still null, and LODs are copied only when none are set.
        /// </summary>
        private void UpdateBinds(MechBinds binds)
        {
            if (binds == null)
                return;

            if (_skinnedMeshRenderer == null)
                _skinnedMeshRenderer = binds.SkinnedMechRender;
            if (_rootBone == null)
                _rootBone = binds.BonePelvis;
            if (_lodController == null)
                _lodController = binds.LODController;
            if (_baseRoot == null)
                _baseRoot = binds.BaseRoot;

            if (_combinedMeshLODs.Length == 0)
            {
                System.Array.Resize(ref _combinedMeshLODs, binds.CombinedMeshLODs.Length);
                for (int i = 0; i < binds.CombinedMeshLODs.Length; i++)
                {
                    _combinedMeshLODs[i] = new CombinedMeshLOD(i, null, binds.CombinedMeshLODs[i]);
                }
            }

            // The binds' LOD entries are cleared whether or not they were copied, so the binds no
            // longer hold them.
            for (int i = 0; i < binds.CombinedMeshLODs.Length; i++)
                binds.CombinedMeshLODs[i] = null;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Only a component still bound to an actor unregisters, so destroying it after
            // OnActorDestroy does nothing further.
            if (_actor != null)
                RemoveComponent();
        }

        #region IActorComponent

        public virtual void OnActorStart()
        {
            Attach(actor.root);

            _equipmentSlotCollection = Iface.FindIface<IEquipmentSlotCollection>(actor);
            if (_equipmentSlotCollection != null)
            {
                _equipmentSlotCollection.EquipmentChangedEvent += EquipmentChanged;
                for (int i = 0, n = _equipmentSlotCollection.count; i != n; ++i)
                {
                    IEquipment equipment = _equipmentSlotCollection[i].equipment;
                    if (equipment != null)
                        Attach(equipment.root);
                }
            }
        }

        public virtual void OnActorActivate() { }

        public virtual void OnActorDeactivate() { }

        public virtual void OnActorDestroy()
        {
            RemoveComponent();
        }

        #endregion

        #region IActorDependent

        public IActor actor
        {
            get { return _actor; }
            set
            {
                // Assigning the same actor again does nothing. ChangeActor unregisters from the
                // old actor before registering with the new one, so the component is never
                // registered twice.
                if (value != _actor)
                    ChangeActor(value);
            }
        }

        protected virtual void ChangeActor(IActor newActor)
        {
            if (_actor != null)
                RemoveComponent();

            if (newActor != null)
                AddComponent(newActor);
        }

        #endregion

        #region IActorRelated

        public IActorComponent nextComponent { get; set; }
        public IActorComponent prevComponent { get; set; }

        #endregion

        #region EquipmentComponent

        protected virtual void AddComponent(IActor actor)
        {
            // The actor is set before registration so that it is already available once the
            // component is in the actor's list.
            _actor = actor;
            Game.Actor.Actor.AddComponent(this);
        }

        protected virtual void RemoveComponent()
        {
            if (_equipmentSlotCollection != null)
            {
                _equipmentSlotCollection.EquipmentChangedEvent -= EquipmentChanged;
                _equipmentSlotCollection = null;
            }

            Game.Actor.Actor.RemoveComponent(this);
            _actor = null;
        }

        private void EquipmentChanged(CollectionChangeInfo<IEquipment> changeInfo, IEquipmentSlot slot)
        {
            // Changes arriving after the actor is destructed are ignored. In a swap, the old root
            // is detached before the new one is attached.
            if (actor.actorState != ActorState.Destructed)
            {
                if (changeInfo.removedItem != null)
                    Detach(changeInfo.removedItem.root);
                if (changeInfo.addedItem != null)
                    Attach(changeInfo.addedItem.root);
            }
        }

        #endregion
        #region IInitialSetup
        public void InitialSetup()
        {
            _attachLayerMask = TeamLayerUtils.DefaultLayerMask | TeamLayerUtils.GetTeamMask(0) | TeamLayerUtils.GetTeamMask(1);
        }
        #endregion
    }
}
