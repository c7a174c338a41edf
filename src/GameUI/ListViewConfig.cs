/*
 * Inspector settings for a ListView: the Resources path of the item prefab, and ItemSwitchFactor,
 * kept between 0 and 1, which sets where the selected index changes during movement.
 */
using UnityEngine;
using System;

namespace GameUI {
    public class ListViewConfig : MonoBehaviour {
        public Action onUpdated { get; set; }
        public string PrefabPath {
            get { return _prefabPath; }
        }
        public float ItemSwitchFactor {
            get { return _itemSwitchFactor; }
        }
        
        [SerializeField]
		private string _prefabPath;

        [SerializeField]
		[Range(0.0f, 1.0f)]
		private float _itemSwitchFactor = 0.5f;
		
		protected virtual void OnUpdated() {
			if (onUpdated!=null) {
                onUpdated();
            }
		}
    }
}
