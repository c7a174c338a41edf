/*
 * Asset type, created from the Mech/HangarMechProviderAsset menu, that binds
 * LoadableResourceProviderAsset to IHangarMech and adds no members of its own.
 */
using Game.Actor;
using Game.Resource;
using UnityEngine;

[CreateAssetMenu(fileName = "HangarMechProviderAsset", menuName = "Mech/HangarMechProviderAsset")]
public class HangarMechProviderAsset : LoadableResourceProviderAsset<IHangarMech>
{
}
