/*
 * Defines the serializable data record for a list row and the base row component that list code
 * drives. Replicate stores the data and SetTransparency records the alternating-row flag. The
 * selection, position and element-copy hooks do nothing until a subclass overrides them.
 */
using Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameUI
{
    [System.Serializable]
    public class BaseListElementData
    {
        public bool NonCacheable = false;
        public int index = 0;
        public bool IsOdd
        {
            get { return index % 2 == 0; }
        }
        public bool isLoaded = true;
    }

    public class BaseListElement : UIBehaviour
    {
        /// <summary>
        /// These are public delegates rather than events, so any holder may assign or invoke them
        /// directly.
        /// </summary>
        public System.Action OnPointerDown;
        public System.Action OnPointerUp;

        [HideInInspector]
        public bool IsOdd = false;
        public BaseListElementData ElementData;

        public bool useSelection = false;

        public virtual bool IsFirst { get; set; }

        public virtual bool IsLast { get; set; }

        public virtual void Select()
        {

        }

        public virtual void UnSelect()
        {

        }


        public virtual void OnPositionChanged(Vector2 value)
        {

        }

        public virtual void Replicate(BaseListElement element)
        {

        }

        public virtual void Replicate(BaseListElementData elementData)
        {
            // The reference is stored, not a copy, so later changes to the data object are seen by
            // this element.
            ElementData = elementData;
        }

        public virtual void SetTransparency(bool odd)
        {
            IsOdd = odd;
        }

    }
}
