/*
 * Shows its GameObject only while the enclosing actor is the current player actor, checking again
 * on every PlayerActor.InstanceChangedEvent. Awake applies the current state at once. The
 * subscription lasts until OnDestroy, so the object is still notified while it is inactive.
 */
using Common;
using Game.Actor;
using UnityEngine;

namespace Game
{
    public class IsMyMechPlayerView : MonoBehaviour
    {
        private void Awake()
        {
            _myActor = GetComponentInParent<IActor>();
            PlayerActor.InstanceChangedEvent += OnPlayerActorChanged;
            OnPlayerActorChanged(PlayerActor.instance);
        }

        private void OnDestroy()
        {
            PlayerActor.InstanceChangedEvent -= OnPlayerActorChanged;
        }

        private void OnPlayerActorChanged(IActor player)
        {
            gameObject.SetActive(_myActor == player);
        }

        private IActor _myActor;
    }
}
