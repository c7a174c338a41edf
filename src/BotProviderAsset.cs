/*
 * Asset that provides loadable bot resources, creatable from the editor menu.
 */
using Game.Resource;
using UnityEngine;

[CreateAssetMenu(fileName = "Bot", menuName = "Resources/Bot Provider", order = 1)]
public class BotProviderAsset : LoadableResourceProviderAsset<IBotResource>
{
}
