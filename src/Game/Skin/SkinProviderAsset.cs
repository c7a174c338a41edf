/*
 * Resource provider asset for ISkin that adds nothing to its generic base.
 */
using Game.Resource;

namespace Game.Skin
{
	public class SkinProviderAsset : LoadableResourceProviderAsset<ISkin>
	{
	}
}
