// Stand-in for the Unity engine (UnityEngine.Analytics). src/ imports the namespace without calling
// it, so the class holds no members.
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
    }
}
