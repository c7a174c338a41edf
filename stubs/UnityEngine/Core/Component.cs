// Stand-in for the Unity engine (UnityEngine): Component and Behaviour (what every component shares).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectRef;

        public GameObject gameObject { get { return gameObjectRef; } }

        public Transform transform { get { return gameObjectRef != null ? gameObjectRef.transform : null; } }

        public string tag { get { return gameObjectRef.tag; } set { gameObjectRef.tag = value; } }

        public bool CompareTag(string tag) { return gameObjectRef.CompareTag(tag); }

        public T GetComponent<T>() { return gameObjectRef == null ? default(T) : gameObjectRef.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObjectRef == null ? null : gameObjectRef.GetComponent(type); }
        public Component GetComponent(string type) { return gameObjectRef == null ? null : gameObjectRef.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return gameObjectRef.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return gameObjectRef.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { gameObjectRef.GetComponents(results); }
        public Component[] GetComponents(Type type) { return gameObjectRef.GetComponents(type); }
        public void GetComponents(Type type, List<Component> results) { gameObjectRef.GetComponents(type, results); }
        public T GetComponentInChildren<T>() { return gameObjectRef.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type t) { return gameObjectRef.GetComponentInChildren(t); }
        public Component GetComponentInChildren(Type t, bool includeInactive) { return gameObjectRef.GetComponentInChildren(t, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObjectRef.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(List<T> results) { gameObjectRef.GetComponentsInChildren(results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { gameObjectRef.GetComponentsInChildren(includeInactive, results); }
        public Component[] GetComponentsInChildren(Type t) { return gameObjectRef.GetComponentsInChildren(t); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return gameObjectRef.GetComponentsInChildren(t, includeInactive); }
        public T GetComponentInParent<T>() { return gameObjectRef.GetComponentInParent<T>(); }
        public T GetComponentInParent<T>(bool includeInactive) { return gameObjectRef.GetComponentInParent<T>(includeInactive); }
        public Component GetComponentInParent(Type t) { return gameObjectRef.GetComponentInParent(t); }
        public T[] GetComponentsInParent<T>() { return gameObjectRef.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return gameObjectRef.GetComponentsInParent<T>(includeInactive); }
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) { gameObjectRef.GetComponentsInParent(includeInactive, results); }

        public void SendMessage(string methodName) { gameObjectRef.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObjectRef.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { gameObjectRef.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObjectRef.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName) { gameObjectRef.SendMessageUpwards(methodName); }
        public void SendMessageUpwards(string methodName, object value) { gameObjectRef.SendMessageUpwards(methodName, value); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { gameObjectRef.SendMessageUpwards(methodName, value, options); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { gameObjectRef.SendMessageUpwards(methodName, options); }
        public void BroadcastMessage(string methodName) { gameObjectRef.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { gameObjectRef.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObjectRef.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { gameObjectRef.BroadcastMessage(methodName, parameter, options); }

        // Called when the owning object becomes active in the hierarchy (or when added to an active object).
        internal virtual void OnGameObjectActivated() { }

        internal virtual void OnGameObjectDeactivated() { }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying a Transform here destroys its whole GameObject. Unity instead refuses to
            // destroy a Transform: it logs an error and leaves the object in place.
            if (this is Transform)
            {
                if (gameObjectRef != null) gameObjectRef.DestroyNow();
                return;
            }
            Destroying();
            destroyed = true;
            if (gameObjectRef != null) gameObjectRef.RemoveComponent(this);
        }

        private bool destroyCalled;

        // Its OnDisable and OnDestroy, once.
        internal void Destroying()
        {
            if (destroyCalled) return;
            destroyCalled = true;
            if (gameObjectRef != null && gameObjectRef.activeInHierarchy) OnGameObjectDeactivated();
            OnComponentDestroyed();
        }

        internal virtual void OnComponentDestroyed() { }
    }

    public class Behaviour : Component
    {
        private bool enabledFlag = true;
        internal bool awakened;
        internal bool enabledCalled;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (destroyed || gameObjectRef == null || !gameObjectRef.activeInHierarchy || !awakened) return;
                if (value) CallEnable();
                else CallDisable();
            }
        }

        public bool isActiveAndEnabled { get { return enabledFlag && gameObjectRef != null && gameObjectRef.activeInHierarchy && !destroyed; } }

        internal void SetEnabledSilently(bool value) { enabledFlag = value; }

        internal override void OnGameObjectActivated()
        {
            if (!awakened)
            {
                awakened = true;
                CallAwake();
                if (destroyed || gameObjectRef == null || !gameObjectRef.activeInHierarchy) return;
            }
            if (enabledFlag) CallEnable();
        }

        internal override void OnGameObjectDeactivated()
        {
            if (enabledCalled) CallDisable();
            OnHierarchyDeactivated();
        }

        private void CallEnable()
        {
            if (enabledCalled) return;
            enabledCalled = true;
            OnBehaviourEnabled();
        }

        private void CallDisable()
        {
            if (!enabledCalled) return;
            enabledCalled = false;
            OnBehaviourDisabled();
        }

        internal virtual void CallAwake() { }
        internal virtual void OnBehaviourEnabled() { }
        internal virtual void OnBehaviourDisabled() { }
        internal virtual void OnHierarchyDeactivated() { }
    }
}
