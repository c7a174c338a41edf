/*
 * Wraps text in rich-text color tags, with one helper for each fixed hex color.
 */
using UnityEngine;

public class FontColor
{
    private const string activeColor    = "#4bcc5c";
    private const string disableColor   = "#a0a0a0";
    private const string goldColor      = "#FFB400";
    private const string blueColor      = "#7ECAFF";
    private const string darkBlueGreenColor = "#86A3AC";
    private const string WhiteColor = "#ffffffff";

    /// <summary>
    /// Null or empty text is returned unchanged, so no empty tag pair is produced; otherwise
    /// GetGold("x") gives "&lt;color=#FFB400&gt;x&lt;/color&gt;".
    /// </summary>
    public static string GetText(string text,string tagColor)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        return "<color=" + tagColor + ">" + text + "</color>";
    }

    public static string GetActive(string text)
    {
        return GetText(text, activeColor);
    }

    /// <summary>
    /// Converts the number to text first, so 5 becomes a colored "5".
    /// </summary>
    public static string GetActive(int text)
    {
        return GetText(text.ToString(), activeColor);
    }

    public static string GetDisable(string text)
    {
        return GetText(text, disableColor);
    }

    public static string GetGold(string text)
    {
        return GetText(text, goldColor);
    }

    public static string GetBlue(string text)
    {
        return GetText(text, blueColor);
    }

    public static string GetDarkBlueGreen(string text)
    {
        return GetText(text, darkBlueGreenColor);
    }

    public static string GetWhite(string text)
    {
        return GetText(text, WhiteColor);
    }
}
