/*
 * Resolves an id to a sprite referenced directly in the asset. TryGet scans _icons in order with
 * the given rule and takes the first match. It falls back to _defaultSprite both when no entry
 * matches and when the matched entry has no sprite. GetSprite logs a warning only when even that
 * fallback is null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace GameUI
{
    public class ReferencingSpriteCollection : SpriteCollection
    {
        [SerializeField]
        private Sprite _defaultSprite;

        [FormerlySerializedAs("Icons")]
        [SerializeField]
        private IconInfo[] _icons;

        protected override Sprite GetSprite(string id, IEqualityComparer<string> comparingRule)
        {
            Sprite result;
            if (TryGet(id, comparingRule, out result))
            {
                return result;
            }
            // Reached only when TryGet returned false, that is, when result is null.
            if (result == null)
            {
                Debug.LogWarningFormat("[ReferencingSpriteCollection] could not find sprite id:[{0}]", id);
            }
            return result;
        }

        private bool TryGet(string id, IEqualityComparer<string> comparingRule, out Sprite result)
        {
            result = _defaultSprite;
            for (int i = 0; i < _icons.Length; ++i)
            {
                IconInfo icon = _icons[i];
                // The requested id goes first; with the including comparer, "weapon_laser_big"
                // matches an entry with Id "laser".
                if (comparingRule.Equals(id, icon.Id))
                {
                    // The break keeps the first match, so later duplicates of an Id are never
                    // used.
                    result = icon.Sprite != null ? icon.Sprite : _defaultSprite;
                    break;
                }
            }
            return result != null;
        }

        [Serializable]
        public class IconInfo
        {
            public string Id;
            public Sprite Sprite;
        }
    }
}
