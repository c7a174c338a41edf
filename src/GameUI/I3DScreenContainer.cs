namespace GameUI
{
    /// <summary>
    /// A screen shown over a 3D scene: the name of the scene to load and the loaded scene.
    /// </summary>
    public interface I3DScreenContainer
    {
        string Get3DSceneName();

        UI3DScreen GetUI3DScreenBase();
    }

    /// <summary>
    /// A screen that uses a 3D scene of a given type.
    /// </summary>
    public interface I3DScreenUser<T> where T : UI3DScreen
    {
        T UI3DScreen { get; }
    }
}
