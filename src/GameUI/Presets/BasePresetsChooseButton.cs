/*
 * Base button for picking a hangar preset by index. Init stores the index, shows it one-based and
 * disables the button when the preset is blocked. Clicking raises Selected with the index unless
 * the button is already marked selected.
 */
using System;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Presets
{
    public class BasePresetsChooseButton : MonoBehaviour
    {
        [Header("Common")]
        [SerializeField] protected Image _imageSelected;
        [SerializeField] protected Text _textNumber;

        /// <summary>
        /// Changed only by MarkSelected; clicking does not set it, so the owner has to call
        /// MarkSelected.
        /// </summary>
        private bool _selected;

        public event Action<int> Selected;

        public int Index { get; protected set; }

        public virtual void Init(int index, State state)
        {
            Index = index;
            // Shown one-based, so index 0 displays "1".
            _textNumber.text = (index + 1).ToString();
            if (state == State.Blocked)
            {
                SetDisabled();
            }
        }
        
        /// <summary>
        /// Disable button. Called in Init() method.
        /// </summary>
        protected virtual void SetDisabled()
        {
            gameObject.SetActive(false);
        }

        public void MarkSelected(bool selected)
        {
            _selected = selected;
            _imageSelected.gameObject.SetActive(selected);
        }

        /// <summary>
        /// Click event
        /// </summary>
        public void OnSelected()
        {
            // Repeated clicks on the selected button raise nothing.
            if (_selected)
            {
                return;
            }
            Selected.SafeInvoke(Index);
        }

        public enum State
        {
            Opened,
            Blocked,
            Purchaseable
        };
    }
}
