/*
 * Loadable resource provider asset that serves MechConfigurator resources.
 */
using Game;
using Game.Resource;

public class MechConfigProviderAsset : LoadableResourceProviderAsset<Game.MechConfigurator>
{
}
