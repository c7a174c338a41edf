/*
 * Base MonoBehaviour for a configurable resource that is applied onto a loaded game prefab
 * instance. Process lets the subclass patch the instance, then destroys each component on the
 * instance root whose type matches one of this object's own components. It then reparents this
 * object under the instance and hands the instance's actor and mech binds to this object's
 * components. DamageController and EnergyShieldSource are left out of both the removal and the
 * wiring.
 */
using Game.Actor;
using Game.Common;
using Game.Damage;
using Game.Resource;
using Game.Weapon;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game {
    public abstract class Configurator : MonoBehaviour, IResource {
        [FormerlySerializedAs("id")] [SerializeField] protected string _id;
        [Header("Prefabs links")]
        public string gamePrefab;
        public string id {
            get { return _id; }
        }

        /// <summary>
        /// Also renames the GameObject to the id, which Process later copies onto the prefab
        /// instance, and then refreshes balance values.
        /// </summary>
        public void UpdateId(string id) {
            _id = id;
            name = _id;
            TryUpdateFromServerBalance();
        }
        
        protected abstract void Patch(ref GameObject result);

        public void Process(GameObject loadedGamePrefabObject) {
            loadedGamePrefabObject.name = name;
            Patch(ref loadedGamePrefabObject);
            RemoveFutureDublicates(ref loadedGamePrefabObject);
            gameObject.transform.parent = loadedGamePrefabObject.transform;
            UpdateScripts(loadedGamePrefabObject);
        }

        private bool CheckTypeBeforeCopy(MonoBehaviour monobeh) {
            var t = monobeh.GetType();
            // Compares exact runtime types, so subclasses of the two excluded types are still
            // removed and wired.
            return typeof(DamageController) != t && typeof(EnergyShieldSource) != t;
        }

        private void RemoveFutureDublicates(ref GameObject target) {
            var futurecoms = gameObject.GetComponents<MonoBehaviour>();
            foreach (var fc in futurecoms) {
                if (!CheckTypeBeforeCopy(fc))
                    continue;

                var coms = target.GetComponents(fc.GetType());
                foreach (var c in coms) {
                    var com = c as MonoBehaviour;
                    if (com == null)
                        continue;

                    // Disabled first because Destroy only takes effect later in the frame, and the
                    // component would keep running until then.
                    com.enabled = false;
                    Destroy(com);
                }
            }
        }

        private void UpdateScripts(GameObject result) {
            // The actor and the binds are looked up once on the instance and pushed to every
            // eligible component. A component that implements both interfaces receives both.
            var actor = result.FindIface<IActor>();
            var mechBinds = MechBinds.GetMechBinds(result);

            foreach (var com in gameObject.GetComponents<MonoBehaviour>()) {
                if (!CheckTypeBeforeCopy(com)) {
                    continue;
                }
                if (com is MechBinds.IMechBindsDependant) {
                    ((MechBinds.IMechBindsDependant)com).UpdateBinds(mechBinds);
                }
                if (com is IActorComponent) {
                    ((IActorComponent)com).actor = actor;
                }
            }
        }

        public abstract void TryUpdateFromServerBalance();
        public virtual void UpdateFromExternal(GameObject prefab){}
    }
}
