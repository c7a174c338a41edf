/*
 * Pushes one string to every delegate in an array. A null array is skipped, as are null or
 * destroyed entries, because Unity's null check also matches destroyed objects.
 */
namespace GameUI.Tools.StringViewDelegates
{
    public static class StringViewDelegateExtensions
    {
        public static void SetString(this StringViewDelegate[] textStringViewDelegates, string stringToShow)
        {
            if (textStringViewDelegates == null)
                return;

            foreach (var stringViewDelegate in textStringViewDelegates)
            {
                if (stringViewDelegate != null)
                {
                    stringViewDelegate.SetString(stringToShow);
                }
            }
        }
    }
}
