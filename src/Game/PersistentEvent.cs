/*
 * An asset-based event: any code holding this asset can call Dispatch, and Dispatched subscribers
 * are notified through SafeInvoke.
 */
using System;
using Scripts.Utils;
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Persistent/Event")]
    public class PersistentEvent : ScriptableObject
    {
        public event Action Dispatched;

        public void Dispatch()
        {
            Dispatched.SafeInvoke();
        }
    }
}
