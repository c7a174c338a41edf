/*
 * Manages a layout container of info rows. Elements are created from the default prefab, a passed
 * prefab or a Resources path, parented under layoutPanel, and returned as their
 * BaseInfoPanelElement component for the caller to fill. Clear and HideAll act on every such
 * element under layoutPanel, active or not. layoutPanel falls back to this object's own transform
 * in Awake, so an add or clear call made before Awake needs layoutPanel assigned.
 */
using UnityEngine;
using Scripts.Utils;


namespace GameUI
{
    public class BaseInfoPanel : MonoBehaviour
    {
        public GameObject defaultInfoElementPrefab;
        public RectTransform layoutPanel;


        protected virtual void Awake()
        {
            // The cast requires this object to carry a RectTransform when layoutPanel is left
            // unassigned.
            if (layoutPanel == null)
                layoutPanel = (RectTransform)transform;
        }

        protected virtual void Start()
        {

        }

        public void Clear()
        {
            // Passing true includes inactive children, so elements hidden by HideAll are destroyed
            // too. Destroy takes effect at the end of the frame, so the objects still exist for
            // the rest of this frame.
            var existElements = layoutPanel.GetComponentsInChildren<BaseInfoPanelElement>(true);
            foreach (var element in existElements)
            {
                Destroy(element.gameObject);
            }
        }

        public void HideAll()
        {
            var existElements = layoutPanel.GetComponentsInChildren<BaseInfoPanelElement>(true);
            foreach (var element in existElements)
            {
                element.gameObject.SetActive(false);
            }
        }

        public BaseInfoPanelElement AddElement()
        {
            BaseInfoPanelElement addedElement = null;

            var addedObj = Instantiate(defaultInfoElementPrefab);
            if (addedObj != null)
            {
                var cashInElementRect = addedObj.GetComponent<RectTransform>();
                // worldPositionStays false keeps the prefab's local position, rotation and scale
                // relative to layoutPanel instead of preserving its world placement.
                cashInElementRect.SetParent(layoutPanel, false);

                // The result is null when the prefab has no BaseInfoPanelElement, even though the
                // object has already been created and parented.
                addedElement = addedObj.GetComponent<BaseInfoPanelElement>();

            }

            return addedElement;
        }

        public BaseInfoPanelElement AddElement(GameObject prefab)
        {
            BaseInfoPanelElement addedElement = null;

            var addedObj = Instantiate(prefab);
            if (addedObj != null)
            {
                var cashInElementRect = addedObj.GetComponent<RectTransform>();
                cashInElementRect.SetParent(layoutPanel, false);

                addedElement = addedObj.GetComponent<BaseInfoPanelElement>();

            }

            return addedElement;
        }

        public BaseInfoPanelElement AddElement(string prefabPath)
        {
            BaseInfoPanelElement addedElement = null;

            var addedObj = InstantinateElement(prefabPath);
            // When nothing loads at the path, nothing is added and null is returned.
            if (addedObj != null)
            {
                var cashInElementRect = addedObj.GetComponent<RectTransform>();
                cashInElementRect.SetParent(layoutPanel, false);

                addedElement = addedObj.GetComponent<BaseInfoPanelElement>();

            }

            return addedElement;
        }

        private GameObject InstantinateElement(string resourcePath)
        {
            var go = Resources.Load<GameObject>(resourcePath);
            if (go == null)
                return null;

            var addedObj = Instantiate(go);

            // Instantiate names the copy after the asset with a "(Clone)" suffix, so the name is
            // passed through SafeRemoveCloneSubstring.
            addedObj.name = addedObj.name.SafeRemoveCloneSubstring();

            return addedObj;
        }




    }
}
