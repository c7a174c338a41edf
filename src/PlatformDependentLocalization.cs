/*
 * Chooses the localization key by running platform. The first serialized pair whose platform
 * equals PlatformHelper.CurrentPlatform supplies the key. With no match, or no pairs, the base key
 * taken from the Text content is used. The base Awake calls GetKey, so the choice is made there.
 */
using UnityEngine;
using Game.Common;
using Game.Core;

public class PlatformDependentLocalization : GameUI.LocalizationForUGUI
{
    [SerializeField] private PlatformKeyPair[] _platformKeyPairs;

    protected override string GetKey()
    {
        if (_platformKeyPairs != null)
        {
            PlatformHelper.Platform platform = PlatformHelper.CurrentPlatform;
            for (int i = 0; i < _platformKeyPairs.Length; i++)
            {
                // Pairs are checked in array order, so a later pair for the same platform is never
                // used.
                if (_platformKeyPairs[i].Platform == platform)
                {
                    return _platformKeyPairs[i].Key;
                }
            }
        }

        return base.GetKey();
    }
    
    [System.Serializable]
    private class PlatformKeyPair 
    {
        public PlatformHelper.Platform Platform;
        public string Key;
    }
}
