/*
 * Serializable Unity asset type that declares no fields or methods of its own.
 */
namespace BuildSettings
{
    using UnityEngine;

    [System.Serializable]
    public class PluginSet : ScriptableObject
    {
    }
}
