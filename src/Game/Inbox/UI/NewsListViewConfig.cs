/*
 * Holds the inspector-set focus duration for NewsListView, 0.5 by default.
 */
using UnityEngine;

namespace Game.Inbox.UI
{
    public class NewsListViewConfig : GameUI.ListViewConfig
    {
        [SerializeField] private float _focusTime = 0.5f;

        public float FocusTime => _focusTime;
    }
}
