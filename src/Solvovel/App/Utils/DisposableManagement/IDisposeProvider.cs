namespace Solvovel.App.Utils.DisposableManagement
{
    /// <summary>
    /// Raised when the owner of a disposable collection releases it.
    /// </summary>
    public delegate void DisposeProviderHandler(IDisposeProvider master);

    /// <summary>
    /// An owner of disposables: holds them and says when they must be released.
    /// </summary>
    public interface IDisposeProvider
    {
        event DisposeProviderHandler OnDispose;

        DisposableCollection Collection { get; }

        string GetDebugInfo();
    }
}
