/*
 * Parses a string into enum T; on any failure, including null input, it logs a warning and yields
 * default(T) and false.
 */
using System;
using UnityEngine;

public static class EnumExtensions {
    public static bool TryParseSafe<T>(this string raw, out T result) {
        try {
            result = (T)Enum.Parse(typeof(T), raw);
            return true;
        } catch(Exception ex) {
            Debug.LogWarning("Failed parsing enum " + ex);
        }

        result = default(T);
        return false;
    }
}
