// Stand-in for the Unity engine (UnityEngine.Rendering): the enums that src/ names.
namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        OpenGLES2 = 8,
        OpenGLES3 = 11,
        OpenGLCore = 17
    }

    public enum LightProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }

    public enum ReflectionProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }
}
