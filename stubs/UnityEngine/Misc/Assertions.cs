// Stand-in for the Unity engine (UnityEngine.Assertions). src/ imports the namespace without calling
// any assertion, so the class holds no members.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
