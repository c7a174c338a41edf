/// <summary>
/// The system clipboard as the menus use it: copying an id puts the text there. Off device the
/// copied text is kept for the running process.
/// </summary>
public static class Clipboard
{
    private static string _text;

    public static void CopyString(string text)
    {
        _text = text;
    }
}
