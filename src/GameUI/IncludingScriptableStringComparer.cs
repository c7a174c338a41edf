/*
 * Provides, as an asset, a string equality rule that treats two strings as equal when the second
 * occurs inside the first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameUI
{
    public class IncludingScriptableStringComparer : ScriptableStringComparer
    {
        private readonly IncludingStringComparer _comparer = new IncludingStringComparer();
        public override IEqualityComparer<string> Comparer
        {
            get { return _comparer; }
        }

        private class IncludingStringComparer : IEqualityComparer<string>
        {
            public bool Equals(string string1, string string2)
            {
                // Two nulls are equal, and a null is never equal to a non-null string.
                if (string1 == null || string2 == null)
                {
                    return string1 == string2;
                }

                // Argument order matters: Equals("mech_heavy", "heavy") is true, while
                // Equals("heavy", "mech_heavy") is false. The sprite collections pass the
                // requested id first, so an id matches any entry Id it contains.
                return string1.IndexOf(string2, System.StringComparison.InvariantCulture) >= 0;
            }

            public int GetHashCode(string obj)
            {
                return obj.GetHashCode();
            }
        }
    }
}
