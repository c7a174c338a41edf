/*
 * Skin resource with a material, a locKey and an icon path.
 */
using Game.Resource;
using UnityEngine;

namespace Game.Skin
{
    public interface ISkin : IResource
    {
        Material material { get; }

        string locKey { get; }

        string iconPath { get; }
    }
}
