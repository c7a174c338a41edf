/*
 * A generic slot for one offer item. For any IOfferItem model, it spawns the matching
 * type-specific view under a mounting point and toggles a help icon. The prefab to spawn comes
 * from an OfferItemCommonViewConfig loaded from a Resources path that each subclass supplies,
 * which is how the full-size and half-size variants differ. When the model changes, the old child
 * view is destroyed before a new one is created, so at most one child exists. Clicks are forwarded
 * through the Click event with the current model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Offers.UI
{
    public abstract class OfferItemCommonView : View<IOfferItem>
    {
        [SerializeField]
        private Transform _mountingPoint;
        [SerializeField]
        private GameObject _helpIcon;

        private IOfferItemView _view;
        private OfferItemCommonViewConfig _config;

        protected abstract string GetConfigPath();

        /// <summary>
        /// Indexing this map throws KeyNotFoundException for an item type that has no entry, so
        /// every OfferItemType shown here needs a row.
        /// </summary>
        private readonly Dictionary<OfferItemType, bool> HelpIconVisibilityConfig = new Dictionary<OfferItemType, bool>
        {
			{ OfferItemType.Currency, false },
			{ OfferItemType.Mech, true },
			{ OfferItemType.Equip, true },
            { OfferItemType.Premium, false },
			{ OfferItemType.Shards, false }
        };

        public event Action<IOfferItem> Click;
        protected override void Startup()
        {
            base.Startup();
            _config = Resources.Load<OfferItemCommonViewConfig>(GetConfigPath());
        }

        protected override void Cleanup()
        {
            _config = null;
            base.Cleanup();
        }

        protected override void OnShow()
        {
            base.OnShow();

            if (!ModelChanged)
            {
	            return;
            }

            // The previous child is destroyed first so that a new model never leaves a stale view
            // mounted next to the new one.
            if (_view != null)
            {
                _view.Destroy();
                _view = null;
            }

            // A null model leaves the slot empty and hides the help icon.
            if (_model != null)
            {
                _view = CreateViewForModel(_model, _mountingPoint);
                SetHelpIconVisibility(HelpIconVisibilityConfig[_model.ItemType]);
            }
            else
            {
                SetHelpIconVisibility(false);
            }
        }

        private IOfferItemView CreateViewForModel(IOfferItem model, Transform mountingPoint)
        {
	        if (model == null)
	        {
		        Debug.LogErrorFormat("Could create offer view for null model");
		        return null;
	        }

            // _config is set in Startup and cleared in Cleanup, so this lookup relies on the show
            // happening between the two.
            UnityEngine.Object original = _config.GetViewOriginalForModel(model);

            if (original == null)
            {
	            Debug.LogErrorFormat("Could not find view original for offer type:[{0}]", model.ItemType);
	            return null;
            }
            // The spawned view receives the model right away through the IOfferItemView interface,
            // which routes it to the typed SetModel.
            IOfferItemView view = ViewFactory.CreateView<IOfferItemView>(original, mountingPoint);
            view.SetModel(model);
            return view;
        }

        private void SetHelpIconVisibility(bool visible)
        {
	        if (_helpIcon != null)
	        {
		        _helpIcon.SetActive(visible);
	        }
        }

        public void OnClick()
        {
            // Empty slots swallow the click, so listeners never receive a null item.
            if (_model == null)
            {
                return;
            }
            if (Click != null)
            {
                Click(_model);
            }
        }
    }
}
