/*
 * Keeps, as a Resources-loaded ScriptableObject, a list of range values for each currency id.
 * Create caches the loaded asset in the static Instance, and Dispose unloads it and clears
 * Instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;




namespace Definitions
{
    public class CurrencyIconRangesDefinition : ScriptableObject, IDisposable
    {
        [SerializeField]
        private List<CurrencyRangeDefinition> _currencies;



        public static CurrencyIconRangesDefinition Instance
        {
            get;
            private set;
        }

        public static CurrencyIconRangesDefinition Create()
        {
            return Instance = Resources.Load<CurrencyIconRangesDefinition>("Definitions/CurrencyIconRangesDefinition");
        }


        /// <summary>
        /// Returns the stored list itself, so a caller that changes it changes the loaded asset's
        /// in-memory data; returns null when the id is absent.
        /// </summary>
        public List<long> GetRanges(string currencyId)
        {
            foreach (var cdef in _currencies)
            {
                if (cdef.Id == currencyId)
                {
                    return cdef.Ranges;
                }
            }
            return null;
        }

        public void Dispose()
        {
            // Unloads the static Instance, which is not necessarily this object.
            UnityEngine.Resources.UnloadAsset(Instance);
            Instance = null;
        }
    }

    [Serializable]
    public class CurrencyRangeDefinition
    {
        [SerializeField]
        private string _id;

        [SerializeField]
        private List<long> _ranges;




        public string Id
        {
            get
            {
                return _id;
            }
        }

        public List<long> Ranges
        {
            get
            {
                return _ranges;
            }
        }
    }
}
