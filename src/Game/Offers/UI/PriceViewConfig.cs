/*
 * Inspector-filled table mapping currency type strings to icon sprites, read by PriceView.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Offers.UI
{
    public class PriceViewConfig : MonoBehaviour
    {
        [SerializeField] private List<LookUpVector> _lookUpTable;
        
        /// <summary>
        /// Linear search with exact string comparison; on duplicates the first entry wins, and an
        /// unknown type returns null.
        /// </summary>
        public Sprite GetCurrencyIcon(string currencyType)
        {
            var count = _lookUpTable.Count;
            for (var i = 0; i < count; ++i)
            {
                var vector = _lookUpTable[i];
                if (vector.CurrencyType == currencyType) return vector.CurrencyIcon;
            }

            return null;
        }

        [Serializable]
        private class LookUpVector
        {
            public string CurrencyType;
            public Sprite CurrencyIcon;
        }
    }
}
