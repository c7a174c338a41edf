// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI calls src/ makes. Nothing is drawn.
namespace UnityEngine
{
    public static class GUI
    {
        public static void Label(Rect position, string text)
        {
        }
    }

    public static class GUILayout
    {
        // With no user typing, the field gives back the text it was given.
        public static string TextField(string text)
        {
            return text;
        }
    }
}
