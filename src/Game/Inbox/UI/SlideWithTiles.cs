/*
 * Tiles slide that ignores news data. Reset clears the switch selection, and OnClick forwards a
 * tile id to onTileClick.
 */
using UnityEngine;

namespace Game.Inbox.UI
{
    public class SlideWithTiles : NewsView
    {
        [SerializeField] private Switch _switch;

        public System.Action<string> onTileClick { get; set; }

        public void Reset()
        {
            // Setting -1 turns the selected toggle off through the Switch; it does nothing when
            // nothing is selected.
            _switch.ToggleIndex = -1;
        }

        protected override void OnDataChanged()
        {
        }

        public void OnClick(string tileId)
        {
            if (onTileClick != null)
            {
                onTileClick.Invoke(tileId);
            }
        }
    }
}
