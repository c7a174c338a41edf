/*
 * UI widget that follows one mech slot of a 3D garage list. slotNumber selects the slot:
 * RefreshPos takes the list camera and the slot's text or button anchor, mechInfo looks the mech
 * up in the list on each read, and OnClick reports the slot and its mech to listeners. The text,
 * level and price properties read and write optional labels, and fall back to an empty string when
 * a label is not assigned.
 */
using System;
using BattleMechs.Client;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class MechSlotFollowingControl : FollowingUIComponent
    {
        [SerializeField]
        private ItemNameAndLevelBlock _element;
        public Text elementText;
        public Text elementLevel;
        public Text priceText;
        public Image priceIcon;

        public event Action<int, MechFullInfo> onClick;

        public Garage3DMechList mech3DList;

        /// <summary>
        /// Not cached: each read asks mech3DList again, and it returns null when no list is
        /// assigned.
        /// </summary>
        public MechFullInfo mechInfo
        {
            get
            {
                if (mech3DList != null)
                {
                    return mech3DList.GetMechInfo(slotNumber);
                }
                return null;
            }
        }

        /// <summary>
        /// Writes through the name-and-level block, separately from the text and level labels
        /// below.
        /// </summary>
        public void UpdateFromMechFullInfo(MechFullInfo info)
        {
            _element.Set(info);
        }

        public string text
        {
            get
            {
                if (elementText != null)
                {
                    return elementText.text;
                }
                return string.Empty;
            }
            set
            {
                if (elementText != null)
                {
                    elementText.text = value;
                }
            }
        }

        public string level
        {
            get
            {
                if (elementLevel != null)
                {
                    return elementLevel.text;
                }
                return string.Empty;
            }
            set
            {
                if (elementLevel != null)
                {
                    elementLevel.text = value;
                }
            }
        }

        public string price
        {
            get
            {
                if (priceText != null)
                {
                    return priceText.text;
                }
                return string.Empty;
            }
            set
            {
                if (priceText != null)
                {
                    priceText.text = value;
                }
            }
        }

        /// <summary>
        /// Index into mech3DList, used by mechInfo, RefreshPos and the click event.
        /// </summary>
        public int slotNumber;

        public enum Positions
        {
            SlotButton,
            SlotName
        }

        /// <summary>
        /// Chooses which slot anchor RefreshPos follows.
        /// </summary>
        public Positions slotPointPosition;

        protected virtual void Start()
        {
        }

        /// <summary>
        /// Does nothing without mech3DList. It must be called again after slotNumber or
        /// slotPointPosition changes, because targetPoint is set only here.
        /// </summary>
        public void RefreshPos()
        {
            if (mech3DList != null)
            {
                targetCamera = mech3DList.listCamera;
                switch (slotPointPosition)
                {
                    case Positions.SlotName:
                        targetPoint = mech3DList.GetSlotUITextPoint(slotNumber);
                        break;
                    case Positions.SlotButton:
                        targetPoint = mech3DList.GetSlotUIButtonsPoint(slotNumber);
                        break;
                }
            }
        }

        public virtual void OnClick()
        {
            if (onClick != null)
            {
                // mechInfo can be null here when no list is assigned.
                onClick(slotNumber, mechInfo);
            }
        }
    }
}
