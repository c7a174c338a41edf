/*
 * Button links that also expose a VideoAdButton found on the root object.
 */
using Solvovel.App.Components.Links.Common;

namespace Solvovel.App.Components.Links.Common
{
	public class VideoAddButtonLinks : ButtonLinks
	{
		public virtual VideoAdButton VideoAd => GetComponent<VideoAdButton>(string.Empty);
	}
}
