using Game.Common;
using UnityEngine;

/// <summary>
/// The extension forms of the Iface lookups, as actors, resources and game objects call them.
/// </summary>
public static class IfaceExtensions
{
	public static I FindIface<I>(this GameObject obj) where I : class
	{
		return Iface.FindIface<I>(obj);
	}

	public static I FindIface<I>(this object obj) where I : class
	{
		return Iface.FindIface<I>(obj);
	}

	public static I[] FindIfacesInChildren<I>(this GameObject obj) where I : class
	{
		return Iface.FindIfacesInChildren<I>(obj);
	}
}
