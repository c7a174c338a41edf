/*
 * Creates a named empty GameObject, parents it to the given Transform (null leaves it at the scene
 * root), calls ResetLocal and returns its Transform.
 */
using UnityEngine;

namespace Scripts.Utils
{
    public static class BasicClassesUtils
    {
        public static Transform CreateTransform(string name, Transform parent = null)
        {
            var gameObject = new GameObject(name);
            gameObject.transform.parent = parent;
            gameObject.transform.ResetLocal();
            return gameObject.transform;
        }
    }
}
