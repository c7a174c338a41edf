/*
 * Builds equipment and mech objects from composite ids by pairing a configurator with its base
 * prefab. MakeEquipment and MakeMech both go through MakeWithConfig. MakeWithConfig looks for a
 * configurator of the parsed type and, when one exists, loads its prefab, instantiates it, lets
 * the configurator process it and pulls out the requested interface. Otherwise it asks the plain
 * resource provider. MakeAsync repeats the load, instantiate and process steps for a given
 * configurator, with the load tied to a parent holder.
 */
using BattleMechs.Client.Message;
using Game.Core.Balance;
using Game.Equipment;
using Game.Resource;
using Scripts.Utils;
using UnityEngine;

namespace Game.Core
{
    public static class ResourceUtils
    {
        /// <summary>
        /// Spawn point for every freshly instantiated prefab, at y = -1000, used by both the
        /// synchronous and asynchronous paths.
        /// </summary>
        private static readonly Vector3 Hell = new Vector3(0, -1000, 0);

        public static string GetItemType(IdWithType itemInfo)
        {
            return AbstractFullInfo.FullClassId(itemInfo.typeId, itemInfo.level, itemInfo.rank);
        }

        public static IEquipment MakeEquipment(string id)
        {
            return MakeWithConfig<IEquipment, EquipmentConfigurator>(id);
        }

        public static ActorTools.IActorResource MakeMech(string id)
        {
            return MakeWithConfig<ActorTools.IActorResource, MechConfigurator>(id);
        }

        private static TTarget MakeWithConfig<TTarget, TConfig>(string complexId)
            where TTarget : class, IResource
            where TConfig : Configurator, IResource
        {
            string typeId;
            int level;
            int rank;
            // The composite id is split into type id, level and rank; only the type id is used to
            // find a configurator.
            ServerBalanceService.ParseComplexId(complexId, out typeId, out level, out rank);

            TTarget result;

            var config = ResourceProvider<TConfig>.instance.Make(typeId);

            if (config != null)
            {
                // The configurator is found by the bare type id, then handed the full composite id
                // before its prefab is loaded.
                config.UpdateId(complexId);
                var gamePrefabObject = ApplicationContext.ResourcesService.Load(config.gamePrefab);

                if (gamePrefabObject == null)
                {
                    Debug.LogErrorFormat("[RESOURCE_UTILS] Conf [{0}] base prefab at path |{1}| can't be loaded", config.name, config.gamePrefab);
                    // A prefab that fails to load yields null here; the resource provider is not
                    // tried as a fallback.
                    return null;
                }

                var preparedMech = Object.Instantiate(gamePrefabObject as GameObject, Hell, Quaternion.identity);
                config.Process(preparedMech);

                result = Game.Common.Iface.FindIface<TTarget>(preparedMech);
            }
            else
            {
                // Without a configurator for the type, the provider is asked with the full
                // composite id rather than the parsed type id.
                result = ResourceProvider<TTarget>.instance.Make(complexId);
            }

            return result;
        }

        public static void MakeAsync<TConfig>(TConfig config, MechResourceHolder baseHolder, System.Action<GameObject> onFinished, GameObject referrer)
            where TConfig : Configurator
        {
            var gamePrefabHolder = ApplicationContext.ResourcesService.LoadAsync(config.gamePrefab, (holder, loadedGamePrefabObject) =>
            {
                // If the parent holder fails its check when loading completes, nothing is
                // instantiated and onFinished is never called.
                if (!baseHolder.SafeCheck())
                    return;

                if (loadedGamePrefabObject == null)
                {
                    Debug.LogErrorFormat("[RESOURCE_UTILS] Conf [{0}] base prefab at path |{1}| can't be loaded", config.name, config.gamePrefab);
                    onFinished(null);
                    return;
                }

                var preparedMech = Object.Instantiate(loadedGamePrefabObject as GameObject, Hell, Quaternion.identity);
                config.Process(preparedMech);

                onFinished(preparedMech);
            }, referrer);

            // The load's holder becomes a child of baseHolder, so the load is tracked by that
            // holder.
            baseHolder.AddChildHolder(gamePrefabHolder);
        }
    }
}
