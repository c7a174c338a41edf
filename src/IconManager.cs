using UnityEngine;

/// <summary>
/// Sets the scene-view icon of a GameObject. Icons are an editor feature: in a player build
/// there is no scene view, so the call leaves the object as it is.
/// </summary>
public static class IconManager
{
    public enum LabelIcon
    {
        Gray,
        Blue,
        Teal,
        Green,
        Yellow,
        Orange,
        Red,
        Purple
    }

    public enum Icon
    {
        CircleGray,
        CircleBlue,
        CircleTeal,
        CircleGreen,
        CircleYellow,
        CircleOrange,
        CircleRed,
        CirclePurple,
        DiamondGray,
        DiamondBlue,
        DiamondTeal,
        DiamondGreen,
        DiamondYellow,
        DiamondOrange,
        DiamondRed,
        DiamondPurple
    }

    public static void SetIcon(GameObject gObj, LabelIcon icon)
    {
    }

    public static void SetIcon(GameObject gObj, Icon icon)
    {
    }
}
