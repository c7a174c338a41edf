/*
 * Shows a shard offer item's amount, localized name and sprite through the player's shards
 * service. On request it opens an info dialog for the shard.
 */
using Game.Core;
using Game.Shards;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Offers.UI
{
    public class ShardsOfferItemView : View<ShardsOfferItem>, IOfferItemView
    {
        [SerializeField] private Text _count;
        [SerializeField] private Text _name;
        [SerializeField] private Image _image;

        /// <summary>
        /// Explicit cast: an item of any other type throws InvalidCastException.
        /// </summary>
        void IOfferItemView.SetModel(IOfferItem model)
        {
            SetModel((ShardsOfferItem)model);
        }

        /// <summary>
        /// Opens a dialog-type popup with the shard's name as caption, its description as text and
        /// HideButton set. Nothing opens when no info data exists for the shard.
        /// </summary>
        public void OnInfoCLick()
        {
            var shardInfoData = LocalizationUtils.GetShardInfoDialogData(_model.ShardId);
            if(shardInfoData == null)
                return;

            var popupParams = new GameUI.UniversalPopupParameters
            {
                DialogType = GameUI.UniversalPopupParameters.PopupType.Dialog,
                CaptionText = shardInfoData.Name,
                MainText = shardInfoData.Description,
                HideButton = true
            };
            GameUI.UniversalPopup.Create(popupParams, null);
        }
        
        protected override void OnShow()
        {
            base.OnShow();

            if (!ModelChanged) return;

            // With a null model the previous texts and sprite stay as they were.
            if (_model == null)
                return;

            _count.text = _model.Amount.ToString();
            PlayerContext.ShardsService.SetShardLocalizedName(_name, _model.ShardId);
            PlayerContext.ShardsService.SetSpriteForShard(_model.ShardId, _image.gameObject);
        }

        void IOfferItemView.Destroy()
        {
            Destroy();
        }
    }
}
