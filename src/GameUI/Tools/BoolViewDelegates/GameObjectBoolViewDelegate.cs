/*
 * Shows a bool by activating or deactivating the GameObject this component sits on.
 */
namespace GameUI.Tools.BoolViewDelegates
{
    using UnityEngine;
    using UnityEngine.UI;
    using Solvovel.App.Utils.Extensions;

    public class GameObjectBoolViewDelegate : BoolViewDelegate
    {
        public override void SetBool(bool value)
        {
            gameObject.SetActive(value);
        }
    }
}
