/*
 * Shows one equipment entry in EquipmentsListView. Setting Data calls OnDataChanged, which
 * refreshes the name and level block, the icon texture and a status label. Awake gives the icon
 * its own material copy, so setting Fade writes _FadeParam on this item only and dims the name by
 * the same amount. The list sets Fade, Scale, Head and Tail from its layout.
 */
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    [RequireComponent(typeof(RectTransform))]
    public class EquipmentView : ListItemView<EquipmentFullInfo>
    {
        [SerializeField] private Text _equipmentStatusLabel;
        [SerializeField] private ItemNameAndLevelBlock _equipInfoUi;
        [SerializeField] private RawImage _equipmentIconImage;
        [SerializeField] private Image _equipmentStatusImage;
        [SerializeField] private CanvasGroup _equipmentNameCanvasGroup;
        [SerializeField] private Image _scrollViewHandlerBeg;
        [SerializeField] private Image _scrollViewHandlerEnd;
        [SerializeField] private Material _equipmentIconMaterial;
        /// <summary>
        /// Default status text colour, applied to all three statuses.
        /// </summary>
        [SerializeField] private Color _statusTextColor = new Color(0.5254902f, 0.6392157f, 0.6745098f);

        private float _fade;
        private float _scale;
        private bool _head;
        private bool _tail;

        /// <summary>
        /// Per-instance copy of the icon material made in Awake.
        /// </summary>
        private Material _material;

        /// <summary>
        /// Also sets the shader's _FadeParam and gives the name group alpha 1 - Fade.
        /// </summary>
        public float Fade
        {
            get { return _fade; }
            set
            {
                _fade = value;
                OnFadeUpdated();
            }
        }

        public float Scale
        {
            get { return _scale; }
            set
            {
                _scale = value;
                OnScaleUpdated();
            }
        }

        /// <summary>
        /// Head and Tail show the handle images for the first and last items.
        /// </summary>
        public bool Head
        {
            get { return _head; }
            set
            {
                _head = value;
                _scrollViewHandlerBeg.gameObject.SetActive(_head);
            }
        }

        public bool Tail
        {
            get { return _tail; }
            set
            {
                _tail = value;
                _scrollViewHandlerEnd.gameObject.SetActive(_tail);
            }
        }

        private void Refresh()
        {
            if (Data != null)
            {
                _equipInfoUi.Set(Data);
                _equipmentIconImage.texture = EquipmentUIUtils.GetIconForWeaponId(Data.TypeId);

                // Equipped takes priority over new: an equipped new item is EQUIPED, a new
                // unequipped one IN_SHOP, and anything else IN_STOCK.
                var equipmentStauts = Data.IsEquipped ? EquipmentStatus.EQUIPED :
                                      Data.IsNew ? EquipmentStatus.IN_SHOP :
                                                   EquipmentStatus.IN_STOCK;

                switch (equipmentStauts)
                {
                    case EquipmentStatus.EQUIPED:
                        {
                            _equipmentStatusLabel.text = Localization.GetText("equipped", true);
                            _equipmentStatusLabel.color = _statusTextColor;
                            // Only the equipped status shows the status image, tinted green.
                            _equipmentStatusImage.color = new Color(0.5f, 0.8f, 0.5f);
                            _equipmentStatusImage.gameObject.SetActive(true);
                            break;
                        }
                    case EquipmentStatus.IN_STOCK:
                        {
                            _equipmentStatusLabel.text = Localization.GetText("in inventory", true);
                            _equipmentStatusLabel.color = _statusTextColor;
                            _equipmentStatusImage.gameObject.SetActive(false);
                            break;
                        }
                    case EquipmentStatus.IN_SHOP:
                        {
                            _equipmentStatusLabel.text = Localization.GetText("in shop", true);
                            _equipmentStatusLabel.color = _statusTextColor;
                            _equipmentStatusImage.gameObject.SetActive(false);
                            break;
                        }
                }
            }
            else
            {
                // With no data the info block is reset and the icon cleared; the status label is
                // left as it was.
                _equipInfoUi.Reset();
                _equipmentIconImage.texture = null;
            }
        }

        private void Awake()
        {
            // Instantiate copies the material, so SetFloat on it does not change the shared asset
            // or other items.
            _material = Instantiate(_equipmentIconMaterial);
            _equipmentIconImage.material = _material;
        }

        protected override void OnDataChanged()
        {
            Refresh();
        }

        private enum EquipmentStatus
        {
            EQUIPED,

            IN_SHOP,

            IN_STOCK
        }

        #region Fade

        private void OnFadeUpdated()
        {
            _material.SetFloat("_FadeParam", Fade);
            // Fade 0.3 gives the name alpha 0.7.
            _equipmentNameCanvasGroup.alpha = 1f - Fade;
        }

        #endregion
        #region Scale

        private void OnScaleUpdated()
        {
            // Uniform scale of the icon only, not the whole item.
            _equipmentIconImage.transform.localScale = new Vector3(Scale, Scale, Scale);
        }

        #endregion

    }
}
