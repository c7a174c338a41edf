/*
 * One element of a scrolling weapon list. Replicate takes a Data record, derives its status and
 * fills in the name, level, icon and status text. As the list moves, OnPositionChanged measures
 * the element's centre distance from world x 0 and deactivates the element beyond disableDistance.
 * Otherwise it fades the icon through a per-element material copy, fades the name and shrinks the
 * icon as the element nears maxDistance. The first and last flags also toggle handle images at the
 * scroll ends.
 */
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class WeaponEquipmentListElement : BaseListElement
    {
        public enum WeaponListElementStatus
        {
            None,
            Equiped,
            InShop,
            InStock
        }

        public class Data : BaseListElementData
        {
            public EquipmentFullInfo equipment;

            /// <summary>
            /// Equipped wins over everything; otherwise new equipment counts as InShop and the rest
            /// as InStock, so None is never returned.
            /// </summary>
            public WeaponListElementStatus Status
            {
                get
                {
                    var st = WeaponListElementStatus.None;
                    st =  equipment.IsNew ? WeaponListElementStatus.InShop : WeaponListElementStatus.InStock;
                    st = equipment.IsEquipped ? WeaponListElementStatus.Equiped : st;
                    return st;
                }
            }

            public Data(EquipmentFullInfo eq, int i)
            {
                index = i;
                // Marked loaded on construction, since the equipment is supplied directly.
                isLoaded = true;
                equipment = eq;
            }
        }

        /// <summary>
        /// Distance at which the fade coefficient reaches 1.
        /// </summary>
        public float maxDistance;
        public Text weaponStatusText;
        public Text weaponNameText;
        public Text weaponLevelText;
        public RawImage weaponIconImage;
        public Image weaponStatusImage;
        public CanvasGroup weaponNameCanvasGroup;
        public Button buttonSelectCurrent;

        public Image scrollViewHandlerBegin;
        public Image scrollViewHandlerEnd;

        public float distanceScale = 0.8f;
        /// <summary>
        /// Beyond this distance from world x 0, the element's object is deactivated.
        /// </summary>
        public float disableDistance = 960f;

        private Material _weaponIconMaterial;
        /// <summary>
        /// Tracks the element's own active state, so it is reactivated only once after coming back
        /// into range.
        /// </summary>
        private bool _isActive = true;
        private EquipmentFullInfo _equipment;

        public override bool IsFirst
        {
            get
            {
                return base.IsFirst;
            }
            set
            {
                // The begin and end handle images are shown only on the first and last elements.
                scrollViewHandlerBegin.gameObject.SetActive(value);
                base.IsFirst = value;
            }
        }

        public override bool IsLast
        {
            get
            {
                return base.IsLast;
            }
            set
            {
                scrollViewHandlerEnd.gameObject.SetActive(value);
                base.IsLast = value;
            }
        }

        public EquipmentFullInfo equipment
        {
            get { return _equipment; }
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            // Refreshes the fade before base handling, so a resized element shows the look for its
            // current distance.
            UpdateElement(calculateDistancefadeCoefficient());
            base.OnRectTransformDimensionsChange();
        }

        public void SetEquipment(EquipmentFullInfo equipment)
        {
            // A null equipment blanks the texts and the icon.
            if (equipment != null)
            {
                _equipment = equipment;
                weaponNameText.text = _equipment.Name;
                weaponLevelText.text = _equipment.DisplayLevel.ToString();
                weaponIconImage.texture = EquipmentUIUtils.GetIconForWeaponId(_equipment.TypeId);
            }
            else
            {
                weaponNameText.text = string.Empty;
                weaponLevelText.text = string.Empty;
                weaponIconImage.texture = null;
            }
           
        }

        public void SetElementStatus(WeaponListElementStatus status)
        {
            // None has no case, so it leaves the previous status text and image as they were.
            switch (status)
            {
                case WeaponListElementStatus.Equiped:
                    {
                        weaponStatusText.text = Localization.GetText("equipped");
                        weaponStatusText.color = new Color(0.5f, 0.8f, 0.5f);
                        weaponStatusImage.gameObject.SetActive(true);
                        weaponStatusImage.color = new Color(0.5f, 0.8f, 0.5f);
                        break;
                    }
                case WeaponListElementStatus.InStock:
                    {
                        weaponStatusText.text = Localization.GetText("in inventory");
                        weaponStatusText.color = new Color(0.8f, 0.8f, 0.8f);
                        weaponStatusImage.gameObject.SetActive(false);
                        break;
                    }
                case WeaponListElementStatus.InShop:
                    {
                        weaponStatusText.text = Localization.GetText("in shop");
                        weaponStatusText.color = new Color(0.5f, 0.5f, 0.8f);
                        weaponStatusImage.gameObject.SetActive(false);
                        break;
                    }
            }
        }


        public override void OnPositionChanged(Vector2 value)
        {
            base.OnPositionChanged(value);
            // The fade is recomputed only while the element is within disableDistance.
            if (!DisableByDistance())
            {
                UpdateElement(calculateDistancefadeCoefficient());
            }
        }

        private bool DisableByDistance()
        {
            if (CalculateDistance() > disableDistance)
            {
                // Deactivates the element's own object; _isActive records this, so the next
                // in-range call reactivates it once.
                ThisRect.gameObject.SetActive(false);
                _isActive = false;
            }
            else if (!_isActive)
            {
                ThisRect.gameObject.SetActive(true);
                _isActive = true;
            }
            return !_isActive;
        }

        private float CalculateDistance()
        {
            var corners = new Vector3[4];
            ThisRect.GetWorldCorners(corners);
            // The midpoint of the bottom-left and top-right corners gives the centre; only its
            // absolute world x is used, so the distance is symmetric about x 0.
            return Mathf.Abs((corners[0] + (corners[2] - corners[0]) * 0.5f).x);
        }

        public void UpdateFade()
        {
            UpdateElement(calculateDistancefadeCoefficient());
        }

        private float calculateDistancefadeCoefficient()
        {
            // Example: maxDistance 400 and a centre at x -200 give 0.5; anything beyond 400 clamps
            // to 1.
            var dist = CalculateDistance() / maxDistance;
            dist = Mathf.Clamp01(dist);
            return dist;
        }

        private void UpdateElement(float distFadeCoefficient)
        {
             // _FadeParam is set on this element's own material copy, so other icons are
             // unaffected.
             WeaponIconMaterial.SetFloat("_FadeParam", distFadeCoefficient);
             weaponNameCanvasGroup.alpha = 1f - distFadeCoefficient;
            // Example: a coefficient of 0.5 with distanceScale 0.8 gives name alpha 0.5 and icon
            // scale 0.9; a coefficient of 0 gives full alpha and scale 1.
            float s = Mathf.Lerp(1f, distanceScale, distFadeCoefficient);
            weaponIconImage.transform.localScale = new Vector3(s, s, s);
        }

        public override void Replicate(BaseListElement element)
        {

        }

        public override void Replicate(BaseListElementData elementData)
        {
            var wData = elementData as Data;
            // The status is applied before the equipment, then base replicates the shared element
            // data.
            SetElementStatus(wData.Status);
            SetEquipment(wData.equipment);
            base.Replicate(elementData);
        }

        private UnityEngine.Material WeaponIconMaterial
        {
            get
            {
                // Created on first use by copying the image's material and assigning it back, so
                // per-element fade values stay off the shared material.
                if (_weaponIconMaterial == null)
                {
                   _weaponIconMaterial = Instantiate(weaponIconImage.material);
                    weaponIconImage.material = _weaponIconMaterial;
                }
                return _weaponIconMaterial;
            }
        }

        private RectTransform ThisRect
        {
            get
            {
                return transform as RectTransform;
            }
        }
    }
}
