/*
 * An inspector-edited table that maps each offer item type to the object spawned to display it.
 * GetViewOriginalForModel returns the first matching row's object, or null when none matches, and
 * the caller logs that case as an error.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Game.Offers.UI
{
	public class OfferItemCommonViewConfig : MonoBehaviour
	{
        [SerializeField]
        private LookUpVector[] _lookUpTable;

        public Object GetViewOriginalForModel(IOfferItem model)
        {
            for (var i = 0; i < _lookUpTable.Length; i++)
            {
                LookUpVector luv = _lookUpTable[i];
                // The first matching row wins; later rows with the same type are never reached.
                if (luv.OfferItemType == model.ItemType)
                {
                    return luv.OfferItemViewOriginal;
                }
            }
            return null;
        }

        [System.Serializable]
        private class LookUpVector
        {
            public OfferItemType OfferItemType;
            public Object OfferItemViewOriginal;
        }
    }
}
