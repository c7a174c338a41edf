// Stand-in for the Unity engine (UnityEngine): QualitySettings, RenderSettings, Graphics, GL, Gizmos,
// Light, ReflectionProbe, Cubemap and Display. Settings are held; nothing is drawn.
namespace UnityEngine
{
    public static class QualitySettings
    {
        static float _lodBias = 1f;

        public static int antiAliasing { get; set; }
        public static bool realtimeReflectionProbes { get; set; }
        public static bool billboardsFaceCameraPosition { get; set; }
        public static BlendWeights blendWeights { get; set; } = BlendWeights.FourBones;
        public static int vSyncCount { get; set; }
        public static float lodBias { get { return _lodBias; } set { _lodBias = value; } }
        public static int maximumLODLevel { get; set; }
        public static int particleRaycastBudget { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; }
        public static int masterTextureLimit { get; set; }
    }

    public enum BlendWeights
    {
        OneBone = 1,
        TwoBones = 2,
        FourBones = 4
    }

    public enum AnisotropicFiltering
    {
        Disable = 0,
        Enable = 1,
        ForceEnable = 2
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }
        public static float ambientIntensity { get; set; } = 1f;
        public static Color fogColor { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
    }

    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3
    }

    public static class Graphics
    {
        /// <summary>
        /// Neither Blit overload copies anything in this stub, so dest keeps its old contents.
        /// Unity draws source into dest, through the given material pass where one is passed.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
        }
    }

    public static class GL
    {
        // The build's device renders with OpenGL ES, whose projection the GPU takes as it is.
        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture)
        {
            return proj;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale)
        {
        }
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public int cullingMask { get; set; } = -1;
    }

    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2
    }

    public class ReflectionProbe : Behaviour
    {
        public Texture bakedTexture { get; set; }
    }

    public class Cubemap : Texture
    {
    }

    public class Display
    {
        public static Display[] displays = { new Display() };

        public int systemWidth { get { return Screen.width; } }
        public int systemHeight { get { return Screen.height; } }
    }
}
