/*
 * Destroys every direct child of a transform. The children are copied into a list before any
 * Destroy call is made.
 */
using System.Linq;
using Game.Core;

public static class GameObjectUtils {
    public static void DestroyAllChilds(this UnityEngine.Transform transform) {
        var childs = transform.Cast<UnityEngine.Transform>().ToList();
        foreach(var child in childs)
            UnityEngine.Object.Destroy(child.gameObject);
    }
}
