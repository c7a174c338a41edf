/*
 * Base for level-up list items; subclasses fill their widgets in Construct, which Init runs only
 * when the data reports itself valid.
 */
using UnityEngine;

namespace GameUI
{
    public abstract class AbstractLevelUpListElement : MonoBehaviour
    {
        public abstract void Construct();

        protected LevelUpElementData Data { get; private set; }

        protected void Init(LevelUpElementData data)
        {
            if (data.isValid())
            {
                Data = data;
                Construct();
            }
        }

        public void SetParent(RectTransform transform)
        {
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the new parent.
            gameObject.transform.SetParent(transform, false);
        }
    }
}
