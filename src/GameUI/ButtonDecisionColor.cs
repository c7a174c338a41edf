namespace GameUI
{
    /// <summary>
    /// Colour of a popup button; ButtonForPopup picks the button's icon by the value's name.
    /// </summary>
    public enum ButtonDecisionColor
    {
        Good,
        Neutral,
        Minor,
        Blue
    }
}
