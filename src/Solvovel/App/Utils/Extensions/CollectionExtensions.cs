/*
 * List helpers in null-tolerant and default-returning forms: mapping and filtering into an
 * optional buffer, index and random access, an in-place shuffle, and summing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Utilities;
using Random = System.Random;

namespace Solvovel.App.Utils.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Appends to buffer when one is given, so results can go into a reused list. Null results
        /// are dropped.
        /// </summary>
        public static IList<TOut> Map<TIn, TOut>(this IEnumerable<TIn> contaner, Func<TIn, TOut> mapFunction, IList<TOut> buffer = null)
            where TOut : class
        {
            buffer = buffer ?? new List<TOut>();

            foreach (var innner in contaner)
            {
                var value = mapFunction(innner);
                if (value != null)
                {
                    buffer.Add(value);
                }
            }
            return buffer;
        }

        public static IList<TType> Filter<TType>(this IEnumerable<TType> contaner, Func<TType, bool> filterFunction, IList<TType> buffer = null)
        {
            buffer = buffer ?? new List<TType>();

            foreach (var innner in contaner)
            {
                if (filterFunction(innner))
                {
                    buffer.Add(innner);
                }
            }
            return buffer;
        }

        /// <summary>
        /// A null list, a negative index, or an index at or past Count gives default(TType) instead
        /// of throwing.
        /// </summary>
        public static TType GetSafe<TType>(this IList<TType> container, int index)
        {
            if (container == null || container.Count <= index || index < 0)
            {
                return default(TType);
            }
            return container[index];
        }

        /// <summary>
        /// Each pass takes a random element, removes its first equal occurrence and queues it.
        /// After count passes the list is empty, and it is refilled in the order drawn. For [a, b,
        /// c], drawing b, c, a gives [b, c, a].
        /// </summary>
        public static void Shuffle<TType>(this IList<TType> contaner)
        {
            var count = contaner.Count;
            var buffer = new List<TType>(count);

            for (int i = 0; i < count; i++ )
            {
                var randomValue = contaner.GetRandomWithSeed();
                contaner.Remove(randomValue);
                buffer.Add(randomValue);
            }
            contaner.AddRange(buffer);
        }

        /// <summary>
        /// Appends the items in their order, as List.AddRange does, to any list.
        /// </summary>
        public static void AddRange<TType>(this IList<TType> contaner, IEnumerable<TType> items)
        {
            foreach (var item in items)
            {
                contaner.Add(item);
            }
        }

        /// <summary>
        /// Uses a fixed seed of 0 and one static instance, so the sequence of picks repeats from
        /// the start of each run and every caller shares it.
        /// </summary>
        private static readonly Random Random = new Random(0);
        public static TType GetRandomWithSeed<TType>(this IList<TType> contaner)
        {
            if (contaner.Count == 0) return default(TType);
            var random = Random.Next(0, contaner.Count);
            return contaner[random];
        }

        public static bool IsNullOrEmpty<T>(this List<T> list)
        {
            return list == null || list.Count == 0;
        }

        public static T GetElementOrDefault<T>(this List<T> list, int index)
        {
            if (list == null)
                return default(T);

            if (index >= 0 && index < list.Count)
                return list[index];

            return default(T);
        }

        /// <summary>
        /// Uses UnityEngine.Random, whose int Range excludes the upper bound, so indices run from 0
        /// to Count - 1.
        /// </summary>
        public static T GetRandom<T>(this List<T> list)
        {
            return IsNullOrEmpty(list) ? default(T) : list[UnityEngine.Random.Range(0, list.Count)];
        }

        /// <summary>
        /// Returns defaultResult instead of -1 when the value is absent; for example, passing 0
        /// falls back to the first slot.
        /// </summary>
        public static int IndexOfOrDefault<TSource>(this List<TSource> list, TSource value, int defaultResult)
                where TSource : IEquatable<TSource>
        {
            var index = list.IndexOf(value);
            return index == -1 ? defaultResult : index;
        }

        /// <summary>
        /// A null source or a null function gives 0.
        /// </summary>
        public static int SumIt<T>(this IEnumerable<T> source, Func<T, int> sumFunc)
        {
            int result = 0;
            if (source != null && sumFunc != null)
            {
                foreach (T item in source)
                {
                    result += sumFunc(item);
                }
            }
            return result;
        }
    }
}
