/*
 * Component that raises OnDispose when its game object is destroyed. It carries the
 * DisposableCollection that the handler from DisposeSyntax disposes in response.
 */
using System.Text;
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace Solvovel.App.Utils.DisposableManagement
{
    /// <summary>
    /// Sugar клас, предоставляющий возможность легкой привязки освобождения ресурса к жизни компонентов
    /// игрового объекта, а так же к жизни самого игрового объекта
    /// </summary>
    public class ComponentDisposeProvider : MonoBehaviour, IDisposeProvider
    {
        #region IDisposeProvider members

        public event DisposeProviderHandler OnDispose;

        /// <summary>
        /// Builds the path upward from this object: Label under Button under Canvas gives
        /// "Label/Button/Canvas".
        /// </summary>
        public string GetDebugInfo()
        {
            var result = new StringBuilder(gameObject.name);
            var parent = gameObject.transform.parent;
            while (parent != null)
            {
                result.Append("/");
                result.Append(parent.name);
                parent = parent.parent;
            }
            return result.ToString();
        }

        #endregion

        #region Members

        private DisposableCollection _collection;

        #endregion

        #region IDisposeProvider members

        public DisposableCollection Collection
        {
            // Created on first access, so a provider that nothing is added to holds no collection.
            get { return _collection ?? (_collection = new DisposableCollection()); }
        }

        #endregion

        private void OnDestroy()
        {
            // Does nothing when no handler is subscribed.
            OnDispose.May(x => x(this));
        }
    }
}
