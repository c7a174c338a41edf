/*
 * Drives one equipment slot widget. Setting slotType updates the localized header and slot sprite.
 * Setting equipment shows its icon and fills an optional name-and-level block, or clears and hides
 * them when null. slotIdx is used only on click, to open the change-equipment screen for that
 * slot.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Localization;

namespace GameUI {
/// <summary>
/// Contains all visual elements for slot of armor.
/// </summary>
public class UIWeaponEquipSlotController : MonoBehaviour {
    public Text headerText;
    public Image slotTypeImage;
    public RawImage weaponIconImage;

    [SerializeField]
    private ItemNameAndLevelBlock _equipInfoUi;
    public Sprite lightSlotSprite;
    public Sprite mediumSlotSprite;
    public Sprite heavySlotSprite;
			
    public enum VisualSlotType
    {
        Light,
        Medium,
        Heavy
    }
	
	/// <summary>
	/// Stored before the visuals are updated, so the getter reflects any assignment; values outside
	/// the three cases leave the header and sprite as they were.
	/// </summary>
	private VisualSlotType _slotType;
	private EquipmentFullInfo _equipment;
	
    /// <summary>
    /// Type of the slot. 
    /// </summary>
    public VisualSlotType slotType {
        get {
            return _slotType;
        }
        set {
			_slotType = value;
            switch (_slotType) {
                case VisualSlotType.Light:
                    headerText.text = Localization.GetText("light");
                    slotTypeImage.sprite = lightSlotSprite;
                    break;
                case VisualSlotType.Medium:
                    headerText.text = Localization.GetText("medium");
                    slotTypeImage.sprite = mediumSlotSprite;
                    break;
                case VisualSlotType.Heavy:
                    headerText.text = Localization.GetText("heavy");
                    slotTypeImage.sprite = heavySlotSprite;
                    break;
            }
        }
    }
    
    /// <summary>
    /// Equipment in slot.
    /// </summary>
    public EquipmentFullInfo equipment {
        get {
			return _equipment;
		}
        set {
			_equipment = value;
			if (_equipment!=null) {
                weaponIconImage.gameObject.SetActive(true);
				// The info block is optional and null-checked in both branches; without it, only
				// the icon changes.
				if (_equipInfoUi != null)
                    _equipInfoUi.Set(_equipment);
				weaponIconImage.texture = EquipmentUIUtils.GetIconForWeaponId (_equipment.TypeId);
			} else {
                if (_equipInfoUi != null)
                    _equipInfoUi.Reset();
				weaponIconImage.texture = null;
				weaponIconImage.gameObject.SetActive(false);
			}
		}
    }
    
    public int slotIdx { get; set; }
    
    /// <summary>
    /// The slot's click: the equipment screen for this slot of the selected mech.
    /// </summary>
    public void OnSlotClick() {
        // The slot index goes to the screen as a string under the Slot key, the only parameter
        // given.
        UIScreen.Show(ScreensManager.Screens.ChangeEquipment, new System.Collections.Generic.Dictionary<string, string> { { "Slot", slotIdx.ToString() } });
    }

    public void SetVisible(bool isVisible) {
        gameObject.SetActive (isVisible);
    }
}
}
