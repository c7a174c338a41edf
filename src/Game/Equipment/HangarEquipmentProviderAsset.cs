/*
 * Asset, created from the Equipment menu, providing loadable IHangarEquipment resources through
 * the provider base.
 */
using Game.Resource;
using UnityEngine;

namespace Game.Equipment
{
    [CreateAssetMenu(fileName = "HangarEquipmentProviderAsset", menuName = "Equipment/HangarEquipmentProviderAsset")]
    public class HangarEquipmentProviderAsset : LoadableResourceProviderAsset<IHangarEquipment>
    {
    }
}
