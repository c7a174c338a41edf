/*
 * Null-tolerant wrappers for common Unity calls: setters for activation, enabling, visibility and
 * colour that skip or warn on missing targets, plus a get-or-add component helper.
 */
using Solvovel.App.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Solvovel.App.Utils.Extensions
{
	public static class UnityExtensions
	{
        public static void TrySetActive(this GameObject gameObject, bool active)
        {
            // The implicit bool also treats a destroyed GameObject as missing, so it warns instead
            // of throwing.
            if (gameObject)
            {
                gameObject.SetActive(active);
            }
            else
            {
                Debug.LogWarning("Attempt to set active, but go is null");
            }
        }

        public static void TrySetActive(this GameObject[] gameObjects, bool active)
        {
            if (gameObjects == null)
            {
                Debug.LogWarning("Attempt to set active, but array is null");
                return;
            }

            for (var i = 0; i < gameObjects.Length; i++)
            {
                // Null entries are still passed on, and each logs its own warning; the other
                // entries are still set.
                gameObjects[i].TrySetActive(active);
            }
        }

		public static bool IsActive(this GameObject gameObject)
		{
            // Reads activeSelf, so an object under an inactive parent still reports true.
            return gameObject && gameObject.activeSelf;
		}

        public static void TrySetActive(this Component component, bool active)
        {
            // Component's == is Unity's overloaded one, so a destroyed component also takes the
            // warning path.
            if (component != null && component.gameObject)
            {
                component.gameObject.SetActive(active);
            }
            else
            {
                Debug.LogWarning("Attempt to set active, but component is null");
            }
        }

        public static void TrySetVisible(this IChangeVisible component, bool active)
        {
            // This is an interface reference, so only a plain null check applies.
            if (component != null)
            {
                component.SetVisible(active);
            }
        }

        public static TComponent RequireComponent<TComponent>(this GameObject go)
            where TComponent : Component
        {
            var component = go.GetComponent<TComponent>();
            // Unity's overloaded null check treats a destroyed or missing component as absent,
            // so a new one is added.
            return component != null ? component : go.AddComponent<TComponent>();
        }

        public static void TryEnable(this MonoBehaviour component, bool isEnabled)
        {
            // Unlike TrySetActive, a missing component is skipped without a warning.
            if (component != null)
            {
                component.enabled = isEnabled;
            }
        }

        public static void TrySetColor(this Image image, Color color)
        {
            if (image != null)
            {
                image.color = color;
            }
        }
	}
}
