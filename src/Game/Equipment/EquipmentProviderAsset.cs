/*
 * Asset providing loadable IEquipment resources through the provider base.
 */
using Game.Resource;
using UnityEngine;

namespace Game.Equipment
{
    public class EquipmentProviderAsset : LoadableResourceProviderAsset<IEquipment>
    {
    }
}
