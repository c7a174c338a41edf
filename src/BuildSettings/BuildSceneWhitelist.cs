/*
 * Serializable Unity asset that pairs one build type string with a list of scene names.
 */
namespace BuildSettings
{
    using System.Collections.Generic;
    using UnityEngine;

    [System.Serializable]
    public class BuildSceneWhitelist : ScriptableObject
    {
        public string BuildType;
        public List<string> WhitelistedScenes;
    }
}
