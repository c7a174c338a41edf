/*
 * Keeps this object active only while a player actor exists. It checks once in Start and again on
 * each InstanceChangedEvent, and removes the handler in OnDestroy.
 */
using Game.Actor;
using UnityEngine;

namespace Game.UI
{
    public class HealthBarHide : MonoBehaviour
    {
        private void Start()
        {
            PlayerActor.InstanceChangedEvent += ChangeActor;
            SetVisible(PlayerActor.instance != null);
        }

        private void OnDestroy()
        {
            PlayerActor.InstanceChangedEvent -= ChangeActor;
        }

        private void ChangeActor(IActor actor)
        {
            SetVisible(actor != null);
        }

        private void SetVisible(bool value)
        {
            gameObject.SetActive(value);    
        }
    }
}
