/*
 * Resolves sprites by asking the linked collections in array order and returning the first
 * non-null result, or null when none has the sprite. Each linked collection applies its own lookup
 * rules with the comparer passed in.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameUI
{
    public class LinkedSpriteCollection : SpriteCollection
    {
        [SerializeField]
        private SpriteCollection[] _linkedCollections;

        protected override Sprite GetSprite(string id, IEqualityComparer<string> comparingRule)
        {
            foreach (SpriteCollection collection in _linkedCollections)
            {
                // A null link is logged and skipped, so one broken reference does not stop the
                // search.
                if (collection == null)
                {
                    Debug.LogErrorFormat("[LinkedSpriteCollection] null link to sprite collection at:[{0}]", name);
                    continue;
                }

                // Nesting is refused, which also stops a collection that links to itself from
                // recursing.
                if (collection is LinkedSpriteCollection)
                {
                    Debug.LogErrorFormat("[LinkedSpriteCollection] you can't use LinkedSpriteCollection inside LinkedSpriteCollection at:[{0}]", name);
                    continue;
                }


                Sprite sprite = collection.GetSpriteOrDefault(id, comparingRule);
                if (sprite != null)
                {
                    return sprite;
                }
            }
            return null;
        }
    }
}
