/*
 * Asset providing loadable EquipmentConfigurator resources through the provider base.
 */
using Game.Resource;
using UnityEngine;

namespace Game.Equipment
{
    public class EquipmentConfigProviderAsset : LoadableResourceProviderAsset<EquipmentConfigurator>
    {
    }
}
