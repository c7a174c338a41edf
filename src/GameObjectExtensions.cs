using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class GameObjectExtensions
{
	public static bool GetActive(this GameObject target)
	{
		return target.activeInHierarchy;
	}
}
