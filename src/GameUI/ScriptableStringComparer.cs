/*
 * A base asset type that exposes a string equality rule for other assets to reference.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameUI
{
    public abstract class ScriptableStringComparer : ScriptableObject
    {
        public abstract IEqualityComparer<string> Comparer { get; }
    }
}
