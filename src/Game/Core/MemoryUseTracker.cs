using System;
using Scripts.Utils;
using UnityEngine;

namespace Game.Core
{
    public class MemoryUseTracker : Service
    {
        /// <summary>
        /// Name of the persistent GameObject that receives low-memory notifications.
        /// </summary>
        private const string GameObjectName = "LowMemoryReceiver";

        private GameObject _callbackGameObject;

        public event Action OnResourceReleaseRequestEvent;

        public MemoryUseTracker()
        {
        }

        /// <summary>
        /// Creates a scene-independent receiver object, forwards its release requests to
        /// OnResourceReleaseRequestEvent, and registers a native Android low-memory callback with
        /// the current Unity activity. It uses Android Java interop, so it depends on running on
        /// Android.
        /// </summary>
        public override void Begin()
        {
            // The null check keeps repeated Begin calls from creating a second receiver or
            // registering the native callback twice.
            if (_callbackGameObject == null)
            {
                _callbackGameObject = new GameObject(GameObjectName);
                // DontDestroyOnLoad keeps the receiver alive across scene loads, so notifications
                // still arrive during and after level changes.
                GameObject.DontDestroyOnLoad(_callbackGameObject);
                LowMemoryReceiver receiver = _callbackGameObject.AddComponent<LowMemoryReceiver>();
                receiver.OnResourceReleaseRequest += OnResourceReleaseRequest;

                AndroidJavaClass unityPlayerJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                // The current activity is read from Unity's own player class and passed to the
                // Java-side Register call.
                AndroidJavaObject currentActivity = unityPlayerJavaClass.GetStatic<AndroidJavaObject>("currentActivity");

                AndroidJavaClass registerLowMemoryCallback = new AndroidJavaClass("com.solvovel.wwr.LowMemoryCallback");
                registerLowMemoryCallback.CallStatic("Register", currentActivity);
            }
        }

        public override void End()
        {
            if (_callbackGameObject != null)
            {
                // Only the receiver object is destroyed; the native registration made in Begin is
                // not undone here.
                GameObject.Destroy(_callbackGameObject);
            }
        }

        private void OnResourceReleaseRequest()
        {
            OnResourceReleaseRequestEvent.SafeInvoke();
        }
    }
}
