/*
 * Base for views that look up child game objects, components and nested link sets by reference
 * through one LinkNode rooted at the widget's own transform.
 */
namespace MVCS.View
{
    using Solvovel.App.Components.Links;
    using Solvovel.App.Utils.DisposableManagement;
    using UnityEngine;

    public abstract class Widget : MonoBehaviour
    {
        protected LinkNode _ = new LinkNode();

        /// <summary>
        /// Sets the root only once; later calls keep whatever root is already set.
        /// </summary>
        protected void SetRoot()
        {
            if (_.Root == null)
            {
                _.SetRoot(gameObject.transform);
            }
        }

        protected GameObject GetGameObject(string reference)
        {
            return _.GetGameObject(reference);
        }

        protected T GetComponent<T>(string reference) where T : Component
        {
            return _.GetComponent<T>(reference);
        }

        protected T RequireLinks<T>(string reference) where T : LinkNode, new()
        {
            return _.RequireLinks<T>(reference);
        }

        /// <summary>
        /// Subclasses that override this should call the base method so that DisposeBy still runs.
        /// </summary>
        protected virtual void OnDestroy()
        {
            this.DisposeBy();
        }
    }
}
