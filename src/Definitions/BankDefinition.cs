/*
 * Holds, as a Resources-loaded ScriptableObject, the in-app purchase entries for each currency and
 * resolves icon textures for product SKUs. Create loads the asset and stores it in the static
 * Instance. Dispose unloads whatever Instance holds and clears it. Lookups scan the serialized
 * lists linearly and return the first match or null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GameUI;
using static Price;





namespace Definitions
{
    public class BankDefinition : ScriptableObject, IDisposable
    {
        [SerializeField]
        private ResourceSpriteCollection _resourceSpriteCollection;

        [SerializeField]
        private List<BankCurrencyDefinition> _bankDefs;


        public static BankDefinition Instance
        {
            get;
            private set;
        }

        public static BankDefinition Create()
        {
            // Every call reloads from the fixed Resources path and overwrites Instance; the result
            // is null when no asset exists there.
            return Instance = Resources.Load<BankDefinition>("Definitions/BankDefinition");

        }



        /// <summary>
        /// Compares the stored CurrencyId string with the currency's TypeId.
        /// </summary>
        public BankCurrencyDefinition GetConfig(CurrencyType currency)
        {
            foreach (var cdef in _bankDefs)
            {
                if (cdef.CurrencyId == currency.TypeId)
                {
                    return cdef;
                }
            }
            return null;
        }



        /// <summary>
        /// Looks for the SKU only within the matching currency's IAP list and uses that entry's
        /// ViewId as the sprite key; returns null if either the currency or the SKU is not found.
        /// </summary>
        public Texture GetIconFor(string productSku, CurrencyType currencyType)
        {
            foreach (var cdef in _bankDefs)
            {
                if (cdef.CurrencyId == currencyType.TypeId)
                {
                    foreach (var idef in cdef.Iaps)
                    {
                        if (idef.Sku == productSku)
                        {
                            var sprite = _resourceSpriteCollection.GetSpriteOrDefault(idef.ViewId);
                            return sprite.texture;
                        }
                    }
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

    /// <summary>
    /// Serialized pairing of a currency id with its purchasable products.
    /// </summary>
    [Serializable]
    public class BankCurrencyDefinition
    {
        [SerializeField]
        private string _currencyId;

        [SerializeField]
        private List<IapBankDefinition> _iaps;



        public string CurrencyId
        {
            get
            {
                return _currencyId;
            }
        }


        public List<IapBankDefinition> Iaps
        {
            get
            {
                return _iaps;
            }
        }
    }

    /// <summary>
    /// One product: its store SKU and the view id used to pick its sprite.
    /// </summary>
    [Serializable]
    public class IapBankDefinition
    {
        [SerializeField]
        private string _sku;

        [SerializeField]
        private string _viewId;


        public string Sku
        {
            get
            {
                return _sku;
            }
        }

        public string ViewId
        {
            get
            {
                return _viewId;
            }
        }
    }
}
