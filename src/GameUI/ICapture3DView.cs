namespace GameUI
{
    /// <summary>
    /// An object that can be rendered into a preview image: it names the capture setup
    /// (environment, camera placement) that CaptureEnvironment renders it with.
    /// </summary>
    public interface ICapture3DView
    {
        CaptureSetup Get3DCaptureSetup();
    }
}
