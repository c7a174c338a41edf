// Stand-in for the Unity engine (UnityEngine.AI): NavMesh, NavMeshPath and NavMeshHit. No navigation
// mesh is baked here, so every query fails, as the engine's do without one.
namespace UnityEngine.AI
{
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity) };
            return false;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new Vector3[0];
            return false;
        }
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }
}
