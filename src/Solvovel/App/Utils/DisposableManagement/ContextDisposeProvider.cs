/*
 * Dispose provider with no game object. Calling Dispose raises OnDispose, and the DisposeSyntax
 * handler subscribed by DisposeWith then disposes the lazily created Collection.
 */
using System;
using Solvovel.App.Utils.Extensions;

namespace Solvovel.App.Utils.DisposableManagement
{
    /// <summary>
    /// Sugar клас, предоставляющий возможность легкой привязки освобождения ресурса к жизни контекста.
    /// </summary>
    public class ContextDisposeProvider : IDisposeProvider, IDisposable
    {
        #region members

        private DisposableCollection _collection;

        #endregion

        #region IDisposeProvider members

        public event DisposeProviderHandler OnDispose;

        public DisposableCollection Collection
        {
            get { return _collection ?? (_collection = new DisposableCollection()); }
        }

        public string GetDebugInfo()
        {
            return "Context Disposer";
        }

        #endregion

        #region IDisposable members

        public void Dispose()
        {
            // Dispose itself never touches Collection. Without a subscribed handler, the added
            // disposables stay undisposed.
            OnDispose.May(x => x(this));
        }

        #endregion
    }
}
