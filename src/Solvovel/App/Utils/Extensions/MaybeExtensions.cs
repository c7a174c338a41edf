/*
 * Null-guard helpers that run an action or transform only when a value is present, or when a bool
 * is true, and then report or return accordingly.
 */
using System;

namespace Solvovel.App.Utils.Extensions
{
    public static class MaybeExtensions
    {
        public static bool May(this bool value, Action action)
        {
            if (value)
            {
                action();
            }
            return value;
        }

        public static bool May(this object value, Action action)
        {
            var predicate = (value != null);
            return May(predicate, action);
        }

        /// <summary>
        /// The class constraint makes != null a reference check here, so a destroyed Unity object
        /// still counts as present.
        /// </summary>
        public static bool May<T>(this T value, Action<T> action)
            where T : class
        {
            var predicate = value != null;
            if (predicate)
            {
                action(value);
            }
            return predicate;
        }

        public static TOut May<T, TOut>(this T value, Func<T, TOut> transform)
            where T : class
        {
            // A null value yields default(TOut), for example null or 0.
            return value.May(transform, default(TOut));
        }

        public static TOut May<T, TOut>(this T value, Func<T, TOut> transform, TOut def)
            where T : class
        {
            return value != null ? transform(value) : def;
        }

        /// <summary>
        /// A null value hashes to 0.
        /// </summary>
        public static int TryGetHashCode<T>(this T value) where T : class
        {
            return value != null ? value.GetHashCode() : 0;
        }
    }
}
