/*
 * Catalog of resources of one class type, addressed by string id or by index. It converts between
 * the two, gives prefab paths and prefab objects, and makes instances directly or asynchronously.
 */
using Game.Core;
using Game.Match;
using Game.Mutator;
using Game.UI;
using System;
using UnityEngine;

namespace Game.Resource
{
	public interface IResourceProvider<TResource> where TResource : class, IResource
    {
		int count { get; }

        int GetIndex(string id);

        string GetPrefabPath(string id);

        string GetID(int index);

        UnityEngine.Object GetPrefabObject(int index);

        UnityEngine.Object GetPrefabObject(string id);

        TResource Make(int index);

        TResource Make(string id);

        /// <summary>
        /// Returns a ResourceHolder at once; finishDelegate receives that holder and the made
        /// resource.
        /// </summary>
        ResourceHolder MakeAsync(string id, Action<ResourceHolder, TResource> finishDelegate, GameObject referrer);
    }
}
