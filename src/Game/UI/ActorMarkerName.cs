/*
 * Shows the marked actor's name while the marker is on screen and, when _showOffscreen is set, in
 * its other states too; it follows the marker's StateChangedEvent and takes its color from
 * ActorMarker.SetType.
 */
using Game.Actor;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class ActorMarkerName : MonoBehaviour
    {
        [SerializeField] private ActorMarker _marker;
        [SerializeField] private Text _text;
        [SerializeField] private bool _showOffscreen;

        private IActor _actor;

        void Start()
        {
            _marker.StateChangedEvent += OnMarkerStateChanged;
            // Syncs with the marker's state at start.
            OnMarkerStateChanged();
        }

        void OnDestroy()
        {
            if (_marker != null)
            {
                _marker.StateChangedEvent -= OnMarkerStateChanged;
            }

            _marker = null;
            _text = null;
            _actor = null;
        }

        void OnMarkerStateChanged()
        {
            if (_marker.State == ActorMarker.MarkerState.OnScreen)
            {
                IActor actor = _marker.actor;
                // The label text is rewritten only when the actor differs from the last one shown.
                if (actor != _actor)
                {
                    _actor = actor;
                    _text.text = actor.name;
                }

                gameObject.SetActive(true);
                _text.enabled = true;
            }
            else
            {
                _text.enabled = _showOffscreen;
                gameObject.SetActive(_showOffscreen);
            }
        }

        public void SetColor(Color value)
        {
            _text.color = value;
        }
    }
}
