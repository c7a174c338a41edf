/*
 * Base for list item views. Assigning a different Data object calls OnDataChanged. OnClick sorts
 * clicks into single and double: the first click starts a coroutine that waits
 * UIUtils.DoubleClickTime. A second click before it ends stops it and raises onDoubleClick;
 * otherwise the coroutine ends by raising onClick.
 */
using System;
using System.Collections;
using Game.Core;
using UnityEngine;

namespace GameUI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class ListItemView<D> : MonoBehaviour, IListItemView<D> where D : class
    {
        private D _data;

        public Action<IListItemView<D>> onClick { get; set; }
        public Action<IListItemView<D>> onDoubleClick { get; set; }

        public D Data
        {
            get { return _data; }
            set
            {
                // D is a class, so this is a reference comparison; assigning the same object again
                // does not call OnDataChanged.
                if (_data != value)
                {
                    _data = value;
                    OnDataChanged();
                }
            }
        }

        public Vector2 Size
        {
            get { return GetComponent<RectTransform>().sizeDelta; }
        }


        #region Behaviours

        protected abstract void OnDataChanged();

        protected virtual void OnDisable()
        {
            // Stops a pending wait, so a disabled item does not report a late single click.
            CancelRepeatedClickWaiting();
        }

        #endregion

        private Coroutine _repeatedClickWaiting;

        private bool RepeatedClickWaiting
        {
            get { return _repeatedClickWaiting != null; }
        }

        private void LaunchRepeatedClickWaiting()
        {
            if (_repeatedClickWaiting == null)
                _repeatedClickWaiting = ApplicationContext.CoroutineRunner.Start(RepeatedClickWaitingCoroutine());
        }

        private void CancelRepeatedClickWaiting()
        {
            if (_repeatedClickWaiting != null)
            {
                ApplicationContext.CoroutineRunner.Stop(_repeatedClickWaiting);
                _repeatedClickWaiting = null;
            }
        }


        public void OnClick()
        {
            // A second click within the window counts as a double click, and the single click from
            // the first is never raised.
            if (RepeatedClickWaiting)
            {
                CancelRepeatedClickWaiting();
                OnDoubleClick();
            }
            else
            {
                LaunchRepeatedClickWaiting();
            }
        }

        private void OnSingleClick()
        {
            if (onClick != null)
                onClick(this);
        }

        private void OnDoubleClick()
        {
            if (onDoubleClick != null)
                onDoubleClick(this);
        }

        private IEnumerator RepeatedClickWaitingCoroutine()
        {
            yield return new WaitForSeconds(UIUtils.DoubleClickTime);
            // Cleared before raising onClick, so a click during the handler starts a fresh wait.
            _repeatedClickWaiting = null;

			OnSingleClick();
        }
    }
}
