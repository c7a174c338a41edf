/*
 * Links for '#label' and '#value' texts; both are virtual so subclasses can look them up
 * elsewhere.
 */
using UnityEngine.UI;

namespace Solvovel.App.Components.Links.Common
{
	public class TextLinks : LinkNode
	{
		public virtual Text Label => GetComponent<Text>("#label");

		public virtual Text Value => GetComponent<Text>("#value");
	}
}
