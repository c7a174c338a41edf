/*
 * Single resource source: an id, a prefab object, and making an instance.
 */
using Game.Core;
using System;
using UnityEngine;

namespace Game.Resource
{
	public interface IResourceSource
    {
        string id { get; }

        UnityEngine.Object GetPrefabObject();

        IResource Make();
    }
}
