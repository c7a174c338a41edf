/*
 * Turns a currency type and an amount into an icon and an image that depends on the amount, using
 * a table set up in the Unity inspector. GetImageAndIcon finds the row for the currency, then
 * picks that row's image for the amount.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Game.Offers
{
	public class CurrencyOfferItemViewConfig : MonoBehaviour
	{
        [SerializeField]
        private LookUpVector[] _lookUpTable;

        public void GetImageAndIcon(string currencyType, long value, out Sprite currencyIcon, out Sprite currencyImage)
        {
	        LookUpVector luv = LookUp(currencyType);
	        currencyIcon = luv.CurrencyIcon;
	        currencyImage = GetCurrencyImage(luv.CurrencyImages, value, luv.DefaultCurrencyImage);
        }

        /// <summary>
        /// Rows are checked in array order and the first row whose CurrencyType matches wins, so
        /// later duplicates are ignored; returns null when no row matches.
        /// </summary>
        private LookUpVector LookUp(string currencyType)
        {
	        for (int i = 0; i < _lookUpTable.Length; i++)
	        {
		        LookUpVector luv = _lookUpTable[i];
		        if (luv.CurrencyType == currencyType)
		        {
			        return luv;
		        }
	        }
	        return null;
        }

        private Sprite GetCurrencyImage(ValueToCurrencyImage[] currencyImages, long value, Sprite defaultCurrencyImage)
        {
	        for (int i = 0; i < currencyImages.Length; i++)
	        {
		        ValueToCurrencyImage entry = currencyImages[i];
		        // Thresholds are inclusive upper bounds checked in array order. With values 100
		        // then 1000, an amount of 100 gets the first image, 500 gets the second, and 5000
		        // gets the row's default image.
		        if (value <= entry.Value)
		        {
			        return entry.CurrencyImage;
		        }
	        }
	        return defaultCurrencyImage;
        }

        [System.Serializable]
        private class LookUpVector
        {
            public string CurrencyType;
            public Sprite CurrencyIcon;
            public Sprite DefaultCurrencyImage;
            public ValueToCurrencyImage[] CurrencyImages;
        }

        [System.Serializable]
        private class ValueToCurrencyImage
        {
	        public long Value;
            public Sprite CurrencyImage;
        }
    }
}
