/*
 * The base asset for id-to-sprite lookups. Callers use GetSpriteOrDefault: the one-argument form
 * compares ids with StringComparer.InvariantCulture, and the other form accepts any rule, such as
 * the including comparer. Both forms reach the subclass's GetSprite.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace GameUI
{
    public abstract class SpriteCollection : ScriptableObject
    {
        protected abstract Sprite GetSprite(string id, IEqualityComparer<string> comparingRule);

        public Sprite GetSpriteOrDefault(string id)
        {
            return this.GetSpriteOrDefault(id, StringComparer.InvariantCulture);
        }

        public Sprite GetSpriteOrDefault(string id, IEqualityComparer<string> comparingRule)
        {
            return GetSprite(id, comparingRule);
        }
    }
}
