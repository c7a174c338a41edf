/*
 * Dictionary lookups that fall back to a given or type default on a missing key, plus an emptiness
 * check that accepts a null dictionary.
 */
using System.Collections.Generic;

public static class DictionaryExtensions {
    public static U GetValueOrDefault<T, U>(this Dictionary<T, U> dictionary, T key, U defaultValue) {
        U value;
        return dictionary.TryGetValue(key, out value) ? value : defaultValue;
    }

    /// <summary>
    /// A missing key yields default(U), which is null for reference types and zero for numbers.
    /// </summary>
    public static U GetValueOrDefault<T, U>(this Dictionary<T, U> dictionary, T key) {
        U value;
        return dictionary.TryGetValue(key, out value) ? value : default(U);
    }

    public static bool IsNullOrEmpty<T, U>(this Dictionary<T, U> dictionary)
    {
        return dictionary == null || dictionary.Count == 0;
    }
}
