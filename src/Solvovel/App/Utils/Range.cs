/*
 * Immutable inclusive interval over a comparable type. Contains accepts values from FromValue
 * through ToValue, so Range(1, 5) contains 1 and 5 but not 6, and a range with FromValue above
 * ToValue contains nothing. Equality compares both bounds, and the hash folds them in with the
 * 17/23 multiply-add scheme.
 */
using System;

namespace Solvovel.App.Utils
{
    public struct Range<T> where T : IComparable<T>, IEquatable<T>
    {
        public readonly T FromValue;
        public readonly T ToValue;

        public Range(T fromValue, T toValue)
        {
            FromValue = fromValue;
            ToValue = toValue;
        }

        public bool Contains(T value)
        {
            return value.CompareTo(FromValue) >= 0 && !(value.CompareTo(ToValue) > 0);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Range<T>))
            {
                return false;
            }

            var other = (Range<T>)obj;
            return FromValue.Equals(other.FromValue) && ToValue.Equals(other.ToValue);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + FromValue.GetHashCode();
            hash = hash * 23 + ToValue.GetHashCode();
            return hash;
        }
    }
}
