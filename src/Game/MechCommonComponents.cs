/*
 * Extends a mech at Awake with shared behaviours listed in serialized configs, either by spawning
 * a prefab as a child or by adding the prefab's script types directly to the mech's object.
 * Configs are handled in array order and null entries are skipped. In both modes every resulting
 * script that depends on MechBinds, or is an actor component, is given the mech's binds and
 * IActor, which are looked up once per config.
 */
using System;
using UnityEngine;
using Game.Actor;
using Game.Common;

namespace Game
{
    [RequireComponent(typeof(Mech))]
    public class MechCommonComponents : MonoBehaviour, IInitialSetup
    {
        #region Serialization
        [Serializable]
        public class Config
        {
            public GameObject prefab;
            public Type type;
        }
        public enum Type
        {
            CLONE,
            INSERT
        }

        [SerializeField] private Config[] _components;
        #endregion Serialization

        #region MonoBehaviour methods
        private void Awake()
        {
            for (int i = 0; i < _components.Length; ++i)
            {
                var cmp = _components[i];
                if (cmp == null)
                    continue;

                // Any value other than INSERT is treated as CLONE.
                if (cmp.type == Type.INSERT)
                    InsertComponent(cmp);
                else
                    CloneComponent(cmp);
            }
        }

        // Bundle prefab icluding indepent logic
        private void CloneComponent(Config component)
        {
            // The clone keeps its own scripts and children and is parented to the mech at its
            // local origin; its rotation is not reset.
            var spawnedComponent = UnityEngine.Object.Instantiate(component.prefab);
            spawnedComponent.transform.SetParent(gameObject.transform);
            spawnedComponent.transform.localPosition = Vector3.zero;

            IActor actor = Iface.FindIface<IActor>(gameObject);
            MechBinds mechBinds = MechBinds.GetMechBinds(gameObject);
            var allScripts = spawnedComponent.GetComponentsInChildren<MonoBehaviour>();
            for (int i = 0; i < allScripts.Length; i++)
            {
                var binds = allScripts[i] as MechBinds.IMechBindsDependant;
                if (binds != null)
                    binds.UpdateBinds(mechBinds);

                var actorCmp = allScripts[i] as IActorComponent;
                if (actorCmp != null) 
                    actorCmp.actor = actor;
            }
        }

        // Attach component definitions to parent GameObject
        private void InsertComponent(Config component)
        {
            var scripts = component.prefab.GetComponents<MonoBehaviour>();
            IActor actor = Iface.FindIface<IActor>(gameObject);
            MechBinds mechBinds = MechBinds.GetMechBinds(gameObject);

            for (int i = 0; i < scripts.Length; i++)
            {
                var script = scripts[i];
                // Only the script type is taken from the prefab. An existing component of that
                // type is reused; otherwise a new one is added with default field values, so
                // values set on the prefab are not copied.
                var poured = gameObject.GetComponent(script.GetType());
                if (poured == null)
                    poured = gameObject.AddComponent(script.GetType());

                var slaveScript = poured as MonoBehaviour;
                var binds = slaveScript as MechBinds.IMechBindsDependant;
                if (binds != null)
                    binds.UpdateBinds(mechBinds);

                var actorCmp = slaveScript as IActorComponent;
                if (actorCmp != null) 
                    actorCmp.actor = actor;
            }
        }
        #endregion // MonoBehaviour methods

        public void ClearFromCommonComponents()
        {
        }

        #region IInitialSetup implement
        [ContextMenu("InitialSetup")]
        public void InitialSetup()
        {
        }
        #endregion // IInitialSetup implement
    }
}
