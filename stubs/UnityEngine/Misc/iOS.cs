// Stand-in for the Unity engine (UnityEngine.iOS): the device generations that src/ names.
namespace UnityEngine.iOS
{
    public enum DeviceGeneration
    {
        Unknown = 0,
        iPhone6S = 41
    }
}
