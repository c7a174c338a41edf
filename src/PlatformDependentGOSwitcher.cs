using System;
using Game.Common;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using System.Linq;

/// <summary>
/// Switch gameobjects that need differ between platforms
/// </summary>
public class PlatformDependentGOSwitcher : MonoBehaviour
{
    /// <summary>
    /// Each pair lists one object and the platforms where it stays active; an object is shown only
    /// if the current platform is listed.
    /// </summary>
    [SerializeField]
    private PlatformObjectsPair[] _objectPlatformsPairs;

    private void Awake()
    {
        Set(PlatformHelper.CurrentPlatform);
    }

    /// <summary>
    /// Enable or disable game objects specified by pairs to match corresponding platform
    /// </summary>
    /// <param name="platform">The platform which is running the game at the moment</param>
    private void Set(PlatformHelper.Platform platform)
    {
        if (_objectPlatformsPairs == null) return;

        foreach (var pair in _objectPlatformsPairs)
        {
            // Empty entries in the array are skipped.
            if (pair == null) continue;
            var pairGo = pair.GameObject;
            var pairPlatforms = pair.Platforms;
            var isCurrentPlatformSupported = pairPlatforms.Contains(platform);
            pairGo.TrySetActive(isCurrentPlatformSupported);
        }
    }

    [Serializable]
    private class PlatformObjectsPair
    {
        public GameObject GameObject;
        public PlatformHelper.Platform[] Platforms;
    }
}
