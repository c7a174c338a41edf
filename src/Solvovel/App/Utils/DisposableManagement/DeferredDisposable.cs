using System;

namespace Solvovel.App.Utils.DisposableManagement
{
    /// <summary>
    /// Простой disposable-объект, выполняющий некоторое действие при своем вызове.
    /// </summary>
    public class DeferredDisposable : IDisposable
    {
        private readonly Action _disposeAction;

        /// <summary>
        /// The action runs on every Dispose call, not just the first.
        /// </summary>
        public DeferredDisposable(Action disposeAction)
        {
            _disposeAction = disposeAction;
        }

        public void Dispose()
        {
            global::Scripts.Utils.Extensions.SafeInvoke(_disposeAction);
        }
    }
}
