/*
 * Base for components that show one of two GameObject groups: SwitchGameObjects(true) activates
 * _trueGameObjects and deactivates _falseGameObjects, and false does the reverse, both through
 * TrySetActive.
 */
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Utils
{
    public abstract class GameObjectSwitcher : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] _trueGameObjects;

        [SerializeField]
        private GameObject[] _falseGameObjects;

        protected void SwitchGameObjects(bool positive)
        {
            _trueGameObjects.TrySetActive(positive);
            _falseGameObjects.TrySetActive(!positive);
        }
    }
}
