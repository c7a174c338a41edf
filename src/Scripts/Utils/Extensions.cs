/*
 * General helpers shared across the client: null-tolerant delegate calls, string and collection
 * utilities, Unity GameObject and Transform shortcuts, enum parsing with fallbacks,
 * tolerance-based vector and rotation comparison, network role queries and price construction.
 * Many helpers treat a null receiver as a no-op or an empty value instead of throwing. The Foreach
 * helpers build on SafeInvoke, so a null action is skipped as well.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.ActorNetwork;
using UnityEngine;

namespace Scripts.Utils {
    public static class Extensions {

        /// <summary>
        /// Each SafeInvoke overload skips a null delegate silently, so optional callbacks can be
        /// passed as null.
        /// </summary>
        public static void SafeInvoke(this Action action)
        {
            if (action == null)
                return;
            action();
        }

        public static void SafeInvoke<T>(this Action<T> action, T t1)
        {
            if (action == null)
                return;
            action(t1);
        }


        public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 t1, T2 t2)
        {
            if (action == null)
                return;
            action(t1, t2);
        }

        public static void SafeInvoke<T1, T2, T3>(this Action<T1, T2, T3> action, T1 t1, T2 t2, T3 t3)
        {
            if (action == null)
                return;
            action(t1, t2, t3);
        }

        public static void SafeInvoke<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> action, T1 t1, T2 t2, T3 t3, T4 t4) {
            if(action == null)
                return;
            action(t1, t2, t3, t4);
        }

        /// <summary>
        /// ErrorCallback is its own delegate type, so it needs a separate overload taking status,
        /// code and message.
        /// </summary>
        public static void SafeInvoke(this ErrorCallback errorCallback, Int32 status, ResponseError code, ErrorMessage message) {
            if(errorCallback == null)
                return;
            errorCallback.Invoke(status, code, message);
        }

        /// <summary>
        /// Runs only when the condition is true and the action is set; if either fails, nothing
        /// happens.
        /// </summary>
        public static void SafeInvokeCondition<T>(this Action<T> action, bool condition, T t1) {
            if(!condition || action == null)
                return;

            action(t1);
        }

        /// <summary>
        /// Replace removes every occurrence, so "Mech(Clone)(Clone)" becomes "Mech". A string
        /// without the substring is returned as is. str must not be null, because Contains is
        /// called on it.
        /// </summary>
        public static string SafeRemoveSubstring(this string str, string subString)
        {
            return str.Contains(subString) ? str.Replace(subString, string.Empty) : str;
        }

        /// <summary>
        /// Strips the suffix that Unity's Instantiate appends to copied object names.
        /// </summary>
        public static string SafeRemoveCloneSubstring(this string str)
        {
            return SafeRemoveSubstring(str, "(Clone)");
        }

        /// <summary>
        /// As an extension method, it can be called on a null string reference and returns true.
        /// </summary>
        public static bool IsNullOrEmpty(this string str) {
            return String.IsNullOrEmpty(str);
        }

        /// <summary>
        /// True for any string with at least one character, whitespace included.
        /// </summary>
        public static bool IsComplete(this string str) {
            return !str.IsNullOrEmpty();
        }

        #region Collections

        /// <summary>
        /// Grows by appending defaultValue and shrinks by removing from the end, so existing items
        /// keep their positions. A 3-item list resized to 5 gains two defaultValue entries; resized
        /// to 1, it keeps only its first item.
        /// </summary>
        public static void Resize<T>(this List<T> list, int newSize, T defaultValue = default(T))
        {
            if(list == null)
                throw new NullReferenceException();
            // Zero or negative sizes clear the list rather than throwing.
            if(newSize <= 0) {
                list.Clear();
                return;                
            }

            if (newSize > list.Count) {
                while (list.Count != newSize)
                    list.Add(defaultValue);
                return;
            }

            // Reached only when the new size is equal or smaller; an equal size leaves the list
            // untouched.
            if (newSize >= list.Count) 
                return;

            while (list.Count != newSize)
                list.RemoveAt(list.Count - 1);
        }

        public static IEnumerable<T> OrEmptyIfNull<T>(this IEnumerable<T> enumerable)
        {
            return enumerable ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// A null list never matches, even for a target of 0.
        /// </summary>
        public static bool CountEquals<T>(this List<T> list, int target) {
            return list != null && list.Count == target;
        }

        public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }

        /// <summary>
        /// Each slot's key is its position in the input list. Null input gives null, and empty
        /// input gives an empty collection.
        /// </summary>
        public static List<SlotsKeyValuePair> ToSlotCollection(this List<IdWithType> slotsInfo)
        {
            if (slotsInfo == null)
                return null;
            var collection = new List<SlotsKeyValuePair>(slotsInfo.Count);

            for (var i = 0; i < slotsInfo.Count; i++)
                collection.Add(new SlotsKeyValuePair
                {
                    key = i,
                    value = slotsInfo[i]
                });

            return collection;
        }

        /// <summary>
        /// On a miss, the new instance is stored before it is returned, so later calls with the
        /// same key get that same object.
        /// </summary>
        public static TValue GetOrCreate<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key) where TValue : class, new() {
            TValue value;
            if(dictionary.TryGetValue(key, out value))
                return value;
            value = new TValue();
            dictionary.Add(key, value);
            return value;
        }

        /// <summary>
        /// The constructor runs only on a miss, and its result, even null, is stored under the key.
        /// </summary>
        public static TValue GetOrCreate<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, Func<TValue> constructor) where TValue : class {
            TValue value;
            if(dictionary.TryGetValue(key, out value))
                return value;
            value = constructor.Invoke();
            dictionary.Add(key, value);
            return value;
        }

        /// <summary>
        /// Copies the other dictionary's entries in, an entry of the other replacing one with the same
        /// key; a null other leaves the dictionary as it is.
        /// </summary>
        public static void Merge<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, Dictionary<TKey, TValue> other) {
            if (other == null)
                return;
            // The indexer is used because Add would throw on a key that both dictionaries share.
            foreach (var pair in other)
                dictionary[pair.Key] = pair.Value;
        }

        #endregion

        #region GameObject

        /// <summary>
        /// Unity's overloaded null check also treats destroyed objects as null here.
        /// </summary>
        public static void SafeSetActive(this GameObject gameObject, bool active) {
            if(gameObject == null)
                return;
            gameObject.SetActive(active);
        }

        /// <summary>
        /// Returns the existing component when there is one, so repeated calls never add a second
        /// T.
        /// </summary>
        public static T SafeAddComponent<T>(this GameObject gameObject) where T : Component {
            var component = gameObject.GetComponent<T>();
            if(!component)
                component = gameObject.AddComponent<T>();
            return component;
        }

        /// <summary>
        /// Destroy takes effect at the end of the current frame, not immediately.
        /// </summary>
        public static void SafeDestroy(this GameObject target) {
            if(target != null)
                UnityEngine.Object.Destroy(target);
        }

        #endregion

        #region Transform

        /// <summary>
        /// Puts the transform at its parent's origin with no local rotation and unit scale.
        /// </summary>
        public static void ResetLocal(this Transform transform) {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        #endregion

        /// <summary>
        /// Null or empty text, unknown names and undefined numeric values all yield defaultValue.
        /// </summary>
        public static T ToEnum<T>(this string value, T defaultValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
           
            try {
                var actual = (T)Enum.Parse(typeof(T), value);
                // Enum.Parse accepts numbers, so "42" parses even when no member has that value.
                // Such results are rejected unless their ToString contains a comma, as a flags
                // combination like "A, B" does.
                if(!Enum.IsDefined(typeof(T), actual) && !actual.ToString().Contains(","))
                    return defaultValue;
                return actual;
            } catch (ArgumentException) {
                return defaultValue;
            }
        }

        /// <summary>
        /// A null array is skipped, and each element goes through SafeInvoke, so a null action does
        /// nothing.
        /// </summary>
        public static void Foreach<T>(this T[] array, Action<T> action)
        {
            if(array == null)
                return;

            for(int i = 0; i < array.Length; ++i)
                action.SafeInvoke(array[i]);
        }

        /// <summary>
        /// A null list is skipped in the same way as a null array.
        /// </summary>
        public static void Foreach<T>(this List<T> list, Action<T> action)
        {
            if(list == null)
                return;

            for (int i = 0; i < list.Count; ++i)
                action.SafeInvoke(list[i]);
        }

        #region Vector3

        /// <summary>
        /// Each component is compared with Mathf.Approximately, and all three must pass.
        /// </summary>
        public static bool Approximately(this Vector3 thisvector, Vector3 vector) {
            var equals = true;
            equals &= Mathf.Approximately(thisvector.x, vector.x);
            equals &= Mathf.Approximately(thisvector.y, vector.y);
            equals &= Mathf.Approximately(thisvector.z, vector.z);
            return equals;
        }

        #endregion

        #region Quaternion

        /// <summary>
        /// Components are compared directly, so q and -q, which describe the same rotation, do not
        /// count as equal.
        /// </summary>
        public static bool Approximately(this Quaternion thisquaternion, Quaternion quaternion) {
            var equals = true;
            equals &= Mathf.Approximately(thisquaternion.x, quaternion.x);
            equals &= Mathf.Approximately(thisquaternion.y, quaternion.y);
            equals &= Mathf.Approximately(thisquaternion.z, quaternion.z);
            equals &= Mathf.Approximately(thisquaternion.w, quaternion.w);
            return equals;
        }

        #endregion

        #region ActoreNetwork

        /// <summary>
        /// A null actor network counts as offline local control. Any role other than the two local
        /// ones maps to RemoteControlled.
        /// </summary>
        public static NetRole SafeGetNetRole(this IActorNetwork actorNetwork) {
            if(actorNetwork != null && actorNetwork.netRole == NetRole.LocalControlledOnline)
                return NetRole.LocalControlledOnline;
            if(actorNetwork == null || actorNetwork.netRole == NetRole.LocalControlledOffline)
                return NetRole.LocalControlledOffline;
            return NetRole.RemoteControlled;
        }

        /// <summary>
        /// A null actor network counts as locally controlled; otherwise
        /// ActorNetwork.IsLocalControlledNetRole decides.
        /// </summary>
        public static bool IsLocalControlled(this IActorNetwork actorNetwork) {
            return actorNetwork == null || Game.ActorNetwork.ActorNetwork.IsLocalControlledNetRole(actorNetwork.netRole);
        }

        #endregion

        /// <summary>
        /// True for 0 through Count - 1, so index 3 in a 3-item list is out of range.
        /// </summary>
        public static bool InListRange(this int i, IList list)
        {
            return i >= 0 && i < list.Count;
        }

        public static bool InListRange(this int i, int length) {
            return i >= 0 && i < length;
        }

        /// <summary>
        /// Called with one or two plain arguments, this extension is chosen, since the instance
        /// TryGetValue needs an out argument. A missing key returns defaultValue.
        /// </summary>
        public static TValue TryGetValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key,
                TValue defaultValue = default(TValue)) {
            TValue value;
            if (dictionary.TryGetValue(key, out value))
                return value;
            return defaultValue;
        }

        /// <summary>
        /// Each call builds a new Price holding the given amount in a single currency.
        /// </summary>
        public static Price ToPrice(this int priceInt, Price.CurrencyType currencyType) {
            Price p = new Price();
            p.Set(currencyType, priceInt);
            
            return p;
        }

        public static Price ToPrice(this long priceLong, Price.CurrencyType currencyType) {
            Price p = new Price();
            p.Set(currencyType, priceLong);

            return p;
        }
    }

}
