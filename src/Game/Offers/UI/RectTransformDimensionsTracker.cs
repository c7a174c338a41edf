/*
 * Raises an inspector-wired event with the rect's width and height whenever Unity reports a change
 * in this RectTransform's dimensions, in edit mode as well. Its Vector2 payload matches
 * RectTransformDimensionsSetter.Resize.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Game.Offers.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class RectTransformDimensionsTracker : UIBehaviour
    {
        [System.Serializable]
        public class DimensionsChangeEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private DimensionsChangeEvent OnDimensionsChange;

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();

            // Nothing is raised when the event field is unassigned.
            if (OnDimensionsChange == null) return;

            var rect = GetComponent<RectTransform>().rect;
            OnDimensionsChange.Invoke(new Vector2(rect.width, rect.height));
        }
    }
}
