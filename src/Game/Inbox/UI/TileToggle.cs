/*
 * Toggle for a single tile. The overlap object is shown while the tile is on, and OnTileClick
 * turns the tile off and then raises the serialized click event with the tile id.
 */
using UnityEngine;

namespace Game.Inbox.UI
{
    public class TileToggle : Toggle
    {
        [SerializeField] private string _id;
        [SerializeField] private TileClickEvent _onTileClick;
        [SerializeField] private RectTransform _overlap;

        [System.Serializable]
        private class TileClickEvent : UnityEngine.Events.UnityEvent<string> { }

        private void Awake()
        {
            _overlap.gameObject.SetActive(false);
        }

        public string Id { get { return _id; } }

        public void OnTileClick()
        {
            // Turning off first lets the owning Switch return to -1 before the click listeners
            // run.
            State = false;
            if (_onTileClick != null)
            {
                _onTileClick.Invoke(Id);
            }
        }

        protected override void OnStateChanged()
        {
            _overlap.gameObject.SetActive(State);
            base.OnStateChanged();
        }
    }
}
