using UnityEngine;

namespace Game.Common
{
	public static class Iface
	{
		/// <summary>Finds object of interface IFace type in given GameObject.</summary>
		public static I FindIface<I> (GameObject obj) where I : class {
			var comp = obj.GetComponent(typeof(I));
			return comp as I;
		}
		
		/// <summary>Finds object of interface IFace type in given GameObject and among all child GameObject's.</summary>
		public static I FindIfaceInChildren<I> (GameObject obj) where I : class {
			var comp = obj.GetComponentInChildren(typeof(I));
			return comp as I;
		}
		
		/// <summary>Finds Components with implemented interface IFace type in given GameObject and among all child GameObject's.</summary>
		public static Component[] FindComponentsWithIfaceInChildren<I> (GameObject obj) where I : class {
			return obj.GetComponentsInChildren(typeof(I));
		}
		
		/// <summary>Finds objects of interface IFace type in given GameObject and among all child GameObject's.</summary>
		public static I[] FindIfacesInChildren<I> (GameObject obj) where I : class {
			var comps = FindComponentsWithIfaceInChildren<I>(obj);
			var count = comps.Length;
			var ifaces = new I[count];
			for(var i = 0; i < count; ++i)
				ifaces[i] = comps[i] as I;
			return ifaces;
		}

		/// <summary>
		/// Resolution order: an IHas&lt;I&gt; wrapper first, then a direct cast, then a search of
		/// the component's GameObject and its children. Any other object gives null.
		/// </summary>
		public static I FindIface<I> (object obj) where I : class {
			var iobj = obj as IHas<I>;
			if (iobj != null)
				return iobj.iface;
			var iface = obj as I;
			if (iface != null)
				return iface;
			var comp = obj as Component;
			if (comp != null)
				return Iface.FindIfaceInChildren<I>(comp.gameObject);
			return null;
		}
	}
}
