/*
 * Defines a component that renders a bool, plus an array extension that pushes one value to every
 * delegate. The extension accepts a null array and skips null entries.
 */
namespace GameUI.Tools.BoolViewDelegates
{
    using UnityEngine;
    using Solvovel.App.Utils.Extensions;

    public abstract class BoolViewDelegate : MonoBehaviour
    {
        public abstract void SetBool(bool value);
    }

    public static class BoolViewDelegateExtensions
    {
        public static void SetBool(this BoolViewDelegate[] boolViewDelegates, bool value)
        {
            if (boolViewDelegates == null)
            {
                return;
            }

            foreach (var boolViewDelegate in boolViewDelegates)
            {
                // UnityEngine.Object overloads !=, so destroyed delegates are skipped as well.
                if (boolViewDelegate != null)
                {
                    boolViewDelegate.SetBool(value);
                }
            }
        }
    }
}
