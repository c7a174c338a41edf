/*
 * Base for components that each present a string in their own way.
 */
namespace GameUI.Tools.StringViewDelegates
{
    using UnityEngine;

    public abstract class StringViewDelegate : MonoBehaviour
    {
        public abstract void SetString(string stringToShow);
    }
}
