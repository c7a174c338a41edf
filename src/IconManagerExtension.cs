/*
 * Extension methods that let a GameObject call IconManager.SetIcon on itself with a label icon or
 * a plain icon.
 */
using UnityEngine;

public static class IconManagerExtension {

    public static void SetIcon (this GameObject gObj, IconManager.LabelIcon icon)
    {
        IconManager.SetIcon(gObj, icon);
    }

    public static void SetIcon(this GameObject gObj, IconManager.Icon icon)
    {
        IconManager.SetIcon(gObj, icon);
    }
}
