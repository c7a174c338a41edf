/*
 * Exposes the skinned mesh renderers that draw an object, as an array.
 */
using UnityEngine;

namespace Game.Actor
{
	public interface IRenderable
	{
		SkinnedMeshRenderer[] SkinnedMeshRenderers { get; }
	}
}
