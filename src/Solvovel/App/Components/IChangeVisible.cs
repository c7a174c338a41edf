namespace Solvovel.App.Components
{
    /// <summary>
    /// Something that can be shown and hidden (a link node, a window).
    /// </summary>
    public interface IChangeVisible
    {
        void SetVisible(bool isVisible);
    }
}
