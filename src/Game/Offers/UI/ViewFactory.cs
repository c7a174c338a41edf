/*
 * Instantiates prefabs under an optional parent and, in the generic form, returns a component of
 * the requested type.
 */
using UnityEngine;

namespace Game.Offers.UI
{
    public static class ViewFactory
    {
        /// <summary>
        /// Destroys the new instance and returns null when it has no V component, so no stray
        /// object is left. The class constraint lets V be an interface.
        /// </summary>
        public static V CreateView<V>(UnityEngine.Object original, Transform mountingPoint = null) where V : class
        {
            var result = default(V);

            var go = CreateView(original, mountingPoint);
            if (go != null)
            {
                result = go.GetComponent<V>();
                
                if (result == null) Object.Destroy(go);
            }

            return result;
        }

        public static GameObject CreateView(UnityEngine.Object original, Transform mountingPoint)
        {
            // original must be a GameObject; instantiating any other Object type makes this cast
            // throw.
            var go = (GameObject) Object.Instantiate(original);
            
            if (go != null && mountingPoint != null)
            {
                // worldPositionStays false keeps the prefab's local position, scale and anchors
                // under the new parent.
                go.transform.SetParent(mountingPoint, false);
            }

            return go;
        }
    }
}
