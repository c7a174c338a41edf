/*
 * Holds asset-configured trait entries for the upgrade popup. Each entry pairs an id and trait
 * type with two choices. One is which equipment value to read (Extractor); the other is how to
 * combine several such values into one number (Aggregator). FindAll returns every entry that
 * shares an id, so one id can yield several trait rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MVCS.View.Upgrade
{
    public class TraitsSettings : ScriptableObject
    {
        [SerializeField]
        private Entry[] _entries;

        [Serializable]
        public class Entry
        {
            [SerializeField]
            private string _id;

            [SerializeField]
            private string _traitType;

            [SerializeField]
            private TraitSource _source;

            [SerializeField]
            private TraitOperation _operation;

            /// <summary>
            /// Starts from the first element, so an empty array throws IndexOutOfRangeException
            /// here, and also through the Avg aggregator.
            /// </summary>
            private static float Sum(float[] values)
            {
                var result = values[0];
                for (var i = 1; i < values.Length; ++i)
                {
                    result += values[i];
                }

                return result;
            }

            public string Id
            {
                get { return _id; }
            }

            public string TraitType
            {
                get { return _traitType; }
            }

            /// <summary>
            /// Picks the equipment reading for this entry's source; any source value outside the
            /// four cases reads 0 for every item.
            /// </summary>
            public Func<EquipmentFullInfo, float> Extractor
            {
                get
                {
                    switch (_source)
                    {
                        case TraitSource.ShieldHp:
                            return e => e.ShieldHp;
                        case TraitSource.ShieldRegen:
                            return e => e.ShieldRegenRate;
                        case TraitSource.Damage:
                            return e => e.GetMaxDamage();
                        case TraitSource.ReloadTime:
                            return e => e.GetReloadTime();
                        default:
                            return _ => 0f;
                    }
                }
            }

            /// <summary>
            /// Returns a combiner over a non-empty value array; Avg divides the Sum result by the
            /// count, e.g. [2, 4, 9] gives 15 / 3 = 5. Unlisted operations yield 0.
            /// </summary>
            public Func<float[], float> Aggregator
            {
                get
                {
                    switch (_operation)
                    {
                        case TraitOperation.Sum:
                            return Sum;
                        case TraitOperation.Min:
                            return Mathf.Min;
                        case TraitOperation.Max:
                            return Mathf.Max;
                        case TraitOperation.Avg:
                            return values => Sum(values)/values.Length;
                        default:
                            return _ => 0f;
                    }
                }
            }
        }

        private enum TraitOperation
        {
            Sum = 0,
            Min = 1,
            Max = 2,
            Avg = 3,
        }

        private enum TraitSource
        {
            ShieldHp = 0,
            ShieldRegen = 1,
            Damage = 2,
            ReloadTime = 3,
        }

        /// <summary>
        /// Matches ids with string equality and returns all matches in asset order, possibly an
        /// empty array.
        /// </summary>
        public IEnumerable<Entry> FindAll(string id)
        {
            return Array.FindAll(_entries, e => e.Id == id);
        }
    }
}
