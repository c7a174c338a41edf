/*
 * Binds the player's equipped shooting weapons to a set of fire buttons plus a fire-all button and
 * answers input queries for them. When the player actor changes, every button is emptied and the
 * old equipment subscription is dropped. Each equipped slot of the new actor is then routed to the
 * fire-all button and to the button its fireButton setting selects, and later additions arrive
 * through EquipmentChangedEvent. FireButtonPressed, ToggleFireButton and CanFireWeapon index
 * _fireButtons by the FireButton value, so the array must be long enough for the values passed in.
 */
using Game.Actor;
using Game.Common;
using Game.Equipment;
using Game.UI;
using Game.Weapon;
using Scripts.Utils;
using UnityEngine;

public class WeaponButtonsController : MonoBehaviour
{
    [SerializeField]
    private WeaponButton _fireAllButton;

    [SerializeField]
    private WeaponButton [] _fireButtons;

    /// <summary>
    /// The current actor's collection is kept only so its EquipmentChangedEvent can be unsubscribed
    /// on the next actor change.
    /// </summary>
    private IEquipmentSlotCollection _equipmentSlotCollection;

    [SerializeField]
    private AudioClip _weaponSwitchSound;

    [SerializeField]
    private AudioClip _weaponSwitchFailedSound;

    private AudioSource _soundSource;
    public AudioSource SoundSource
    {
        get
        {
            // The AudioSource is obtained on first use and cached.
            if (_soundSource == null)
            {
                _soundSource = gameObject.SafeAddComponent<AudioSource>();
            }
            return _soundSource;
        }
    }
    private void Start()
    {
        PlayerActor.InstanceChangedEvent += PlayerActorChanged;
        // Called once directly so an actor that already exists is bound without waiting for a
        // change event.
        PlayerActorChanged(PlayerActor.instance);
    }

    private void OnDestroy()
    {
        PlayerActor.InstanceChangedEvent -= PlayerActorChanged;
        if (PlayerActor.instance != null)
        {
            // Passing null releases the equipment subscription and empties the buttons; this is
            // skipped when no actor is present.
            PlayerActorChanged(null);
        }
    }

    private void PlayerActorChanged(IActor actor)
    {
        if (_equipmentSlotCollection != null)
        {
            _equipmentSlotCollection.EquipmentChangedEvent -= AnySlotEquipmentChanged;
            _equipmentSlotCollection = null;
        }
        
        if (_fireAllButton != null)
        {
            _fireAllButton.ClearWeapons();           
        }
        
        for (int loop = 0; loop < _fireButtons.Length; loop++)
        {
            WeaponButton button = _fireButtons[loop];
            button.ClearWeapons();
        }

        if (actor != null)
        {
            IEquipmentSlotCollection e = Iface.FindIface<IEquipmentSlotCollection>(actor);
            if (e == null)
            {
                // An actor without an equipment collection leaves all buttons empty and gets no
                // LMB label.
                return;
            }
            _equipmentSlotCollection = e;

            e.EquipmentChangedEvent += AnySlotEquipmentChanged;

            for (int loop = 0, count = e.count; loop < count; loop++)
            {
                IEquipmentSlot slot = e[loop];
                IEquipment equipment = slot.equipment;
               
                // Only slots that currently hold equipment get a button binding.
                if (equipment != null)
                {
                    SetupAllButtons(equipment.components, slot);
                }
            }

            KeyboardLabelProvider.CreateKeyboardLabel("LMB", _fireAllButton.transform, new Vector3(20f, -40f, 0f));
        }
    }

    private void AnySlotEquipmentChanged(CollectionChangeInfo<IEquipment> equipmentChangeInfo, IEquipmentSlot slot)
    {
        // Only the added item is used; an empty addedItem leaves the buttons as they are.
        IEquipment equipment = equipmentChangeInfo.addedItem;
        if (equipment != null)
        {
            SetupAllButtons(equipment.components, slot);
        }
    }

    private void SetupAllButtons(ReadOnlyArray<object> components, IEquipmentSlot slot)
    {
        // Slots set to NoButton are never bound, not even to the fire-all button.
        if(slot.fireButton == FireButton.NoButton)
            return;
        for (int loop = 0, count = components.count; loop < count; loop++)
        {
            IShootingWeapon weapon = components[loop] as IShootingWeapon;
            if(weapon != null)
            {
                SetupButton(weapon, slot);
                // Only the first IShootingWeapon among the components is bound.
                break;
            }
        }
    }

    private void SetupButton(IShootingWeapon weapon, IEquipmentSlot slot)
    {
        _fireAllButton.AddWeapon(weapon, slot);

        int buttonIndex = GetButtonIndex(slot);

        WeaponButton button = _fireButtons[buttonIndex];
        if (button != null)
        {
            button.AddWeapon(weapon, slot);
        }
    }
    
    public static int GetButtonIndex(IEquipmentSlot slot)
    {
        // For SlotIndex the slot's own index picks the button, so slot 2 maps to _fireButtons[2];
        // any other value is used as the index itself.
        if (slot.fireButton == FireButton.SlotIndex)
        {
            return slot.slotIndex;
        }
        
        return (int)slot.fireButton;
    }
    
    public void FireButtonPressed(FireButton button, bool pressed)
    {
        // SlotIndex names no concrete button, so it is ignored here.
        if (button == FireButton.SlotIndex)
        {
            return;
        }

        _fireButtons[(int)button].OnWeaponButtonPressStateChanged(pressed);
    }

    public void ToggleFireButton(FireButton button)
    {      
        WeaponButton weaponButton = _fireButtons[(int) button];
        // Buttons holding no weapons cannot be toggled.
        if (weaponButton.count <= 0)
        {
            return;
        }

        weaponButton.SetSelected(!weaponButton.Selected);
        
        int selectedButtonCount = 0;

        for (int loop = 0, count = _fireButtons.Length; loop < count; loop++)
        {
            WeaponButton wb = _fireButtons[loop];
            if (wb.count <= 0)
            {
                continue;
            }
            selectedButtonCount += wb.Selected ? 1 : 0;
        }

        // At least one non-empty button must stay selected. If this toggle deselected the last
        // one, it is reselected and the failure sound plays. Example: only button 0 holds weapons
        // and is selected; its key deselects it, the count is 0, and it is turned back on.
        if (selectedButtonCount == 0) 
        {
            SoundSource.PlayOneShot(_weaponSwitchFailedSound);

            weaponButton.SetSelected(true);
        } 
        else
        {
            SoundSource.PlayOneShot(_weaponSwitchSound);
        }
    }

    public bool CanFireWeapon(FireButton button)
    {
        // Input code uses this for the secondary trigger (right mouse button or Left Shift), which
        // fires only selected buttons.
        WeaponButton weaponButton = _fireButtons[(int) button];
        return weaponButton.Selected;
    }

    public void ReloadAllWeapons()
    {
        // The fire-all button is not included in this loop.
        foreach (WeaponButton weaponButton in _fireButtons)
        {            
            weaponButton.ReloadWeapons();
        }
    }
}
