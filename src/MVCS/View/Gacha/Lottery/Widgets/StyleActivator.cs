/*
 * Switches on the GameObjects configured in the inspector for a given style id. Every pair whose
 * id matches is applied, and objects belonging to other styles are never switched off here.
 */
using System;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;
using UnityEngine;

namespace MVCS.View.Gacha.Lottery.Widgets {
    public class StyleActivator:MonoBehaviour {
        [Serializable]
        private class StyleObjectsPair {
            public string StyleId;
            public GameObject[] Objects;
        }

        [SerializeField]
        private StyleObjectsPair[] _storage;

        public void ActivateByStyleId(string id) {
            var items = Array.FindAll(_storage, pair => id.Equals(pair.StyleId));
            items.Foreach(pair =>
                pair.Objects.Foreach(obj => obj.TrySetActive(true)));
        }
    }
}
