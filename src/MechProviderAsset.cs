/*
 * Declares a loadable resource provider asset for actor resources, adding nothing to its base.
 */
using Game.Resource;
using Game.ActorTools;

public class MechProviderAsset : LoadableResourceProviderAsset<IActorResource>
{
		public MechProviderAsset ()
		{
	  }
}
