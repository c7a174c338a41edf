/*
 * Resolves an id to a view id, then loads the sprite from Resources at _resourceFolder followed by
 * that view id. TryGet scans _icons in order, and the first match wins. An id that matches nothing
 * uses _defaultViewId.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace GameUI
{
    public class ResourceSpriteCollection : SpriteCollection
    {
        [SerializeField]
        private string _resourceFolder;

        [SerializeField]
        private string _defaultViewId;

        [SerializeField]
        private IconInfo[] _icons;

        protected override Sprite GetSprite(string id, IEqualityComparer<string> comparingRule)
        {
            string viewId;
            Sprite result = null;
            if (TryGet(id, comparingRule, out viewId))
            {
                // This is plain concatenation, so the folder needs its own trailing slash:
                // "Icons/" and "gun" give "Icons/gun".
                string path = string.Format("{0}{1}", _resourceFolder, viewId);
                // Resources.Load returns null when nothing is at that path, and that case is not
                // logged.
                result = Resources.Load<Sprite>(path);
            }
            else
            {
                // Reached only when no view id could be resolved, not when loading fails.
                Debug.LogWarningFormat("[ResourceSpriteCollection] could not find sprite id:[{0}] at path:[{1}]", id, _resourceFolder);
            }
            return result;
        }

        private bool TryGet(string id, IEqualityComparer<string> comparingRule, out string result)
        {
            // Starting from the default means an id that matches no entry still resolves to the
            // default view.
            result = _defaultViewId;
            for (int i = 0; i < _icons.Length; ++i)
            {
                IconInfo icon = _icons[i];
                if (comparingRule.Equals(id, icon.Id))
                {
                    result = !string.IsNullOrEmpty(icon.ViewId) ? icon.ViewId : _defaultViewId;
                    break;
                }
            }
            // A matched entry without a view id falls back to the default; an empty default counts
            // as not found.
            return !string.IsNullOrEmpty(result);
        }

        [Serializable]
        public class IconInfo
        {
            public string Id;
            public string ViewId;
        }
    }
}
