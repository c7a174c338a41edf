/*
 * Wraps one equipment type at a given level and rank and answers the UI's questions about it:
 * name, stats, upgrade and sale prices, and slot compatibility. It combines up to three sources: a
 * server type record, server balance data, and the components on the client prefab. Both public
 * constructors end in UpdateInternalFields, which looks all three up again by TypeId, Level and
 * Rank, so any change to those values must be followed by another call, as Clone does. Most
 * getters prefer balance data, then the server instance or type, then prefab components, and fall
 * back to zero or empty. The sale checks also read global player and garage state.
 */
using UnityEngine;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.balance;
using Game.Equipment;
using Game.Weapon;
using Game.Localization;
using BattleMechs.Client;
using System;
using Game.Core;
using Scripts.Utils;
using static BattleMechs.Client.RestApiClient;
using Game.Resource;
using Game.Common;
using Game.Damage;
using Game.Utils;
using Equipment = BattleMechs.Client.Message.Equipment;

public class EquipmentFullInfo : AbstractFullInfo, IUpgradableItem, ISellableItem, IHaveCommonInfo, IHaveName
{
    /// <summary>
    /// Balance record for the current TypeId, Level and Rank. When the balance service has none,
    /// this is null and the stat getters fall back to prefab data.
    /// </summary>
    private EquipBalance                _serverBalance;
    
    /// <summary>
    /// Prefab component. When present, GetMaxDamage, GetReloadTime and GetMaxRange read it before
    /// the IWeapon component.
    /// </summary>
    private EquipmentConfigurator       _configurator;
    /// <summary>
    /// The first component of the prefab's IEquipment interface that is an IWeapon. Stat getters
    /// use it only after balance data and the configurator.
    /// </summary>
    private IWeapon                     _weaponInfo;
    /// <summary>
    /// Server catalogue entry for TypeId, Level and Rank. It drives prices, display level, the
    /// minimum player level and the upgrade and promotion flags, and a null value makes IsValid
    /// false.
    /// </summary>
    private FullTypeMessage             _serverType;
    /// <summary>
    /// Server instance of an owned item. It is null for shop items, so their Id is empty and IsNew
    /// is true.
    /// </summary>
    private Equipment                   _serverEquipmentInfo;
    /// <summary>
    /// Set from outside through SetUpgrade. It is only read for the remaining upgrade time and the
    /// server-quoted skip cost.
    /// </summary>
    private UpgradeResponse             _serverUpgradeInfo;
    private IEquipmentInfo              _clientEquipmentInfo;
    /// <summary>
    /// Whether this and the next field are present on the prefab decides displayType, and both feed
    /// ShieldHp.
    /// </summary>
    private DamageController            _damageController;
    private EnergyShieldSource          _shieldSource;
    
    /// <summary>
    /// _hasUpgrade is true when the type is not at a rank boundary and a server type exists for
    /// Level + 1 at the same rank. _hasPromote is true at a rank boundary when level 1 of Rank + 1
    /// exists. They test opposite values of NextUpgradeRank, so at most one is true.
    /// </summary>
    private bool                        _hasUpgrade;
    private bool                        _hasPromote;

    private EquipmentFullInfo() { }

    public enum EquipmentDisplayType
    {
        CommonWeapon,
        Shield,
        EnergyShield
    }

    /// <summary>
    /// Creates item for showing in shop etc.
    /// </summary>
    public EquipmentFullInfo(string equipTypeId, int equipLevel = 1, int rank = 1)
    {
        TypeId = equipTypeId;
        Level = equipLevel;
        Rank = rank;
        // Must come after the three assignments, because every lookup it makes is keyed by TypeId,
        // Level and Rank.
        UpdateInternalFields();
    }

    /// <summary>
    /// Creates item for showing in player's garage.
    /// </summary>
    public EquipmentFullInfo(Equipment serverEquipment)
    {
        SetServerData(serverEquipment);
    }

    /// <summary>
    /// Rebinds this object to a server instance, takes over that instance's type, rank and level,
    /// and reloads all derived data. Callers can use it to refresh a garage item in place.
    /// </summary>
    public void SetServerData(Equipment serverEquipment)
    {
        _serverEquipmentInfo = serverEquipment;

        TypeId = _serverEquipmentInfo.itemId;
        Rank = _serverEquipmentInfo.rank;
        Level = _serverEquipmentInfo.level;
        UpdateInternalFields();
    }

    public override string Id
    {
        get { return _serverEquipmentInfo != null ? _serverEquipmentInfo.id : string.Empty; }
    }

    public EquipmentDisplayType displayType
    {
        get
        {
            // An energy shield wins over a plain DamageController when the prefab has both.
            // Prefabs with neither are treated as common weapons.
            if (_shieldSource != null)
            {
                return EquipmentDisplayType.EnergyShield;
            }
            else if (_damageController != null)
            {
                return EquipmentDisplayType.Shield;
            }

            return EquipmentDisplayType.CommonWeapon;
        }
    }

    public void SetUpgrade(UpgradeResponse upgradeInfo)
    {
        _serverUpgradeInfo = upgradeInfo;
    }
    
    public EquipBalance GetBalance()
    {
        return _serverBalance;
    }

    public override string Name
    {
        get
        {
            // A balance name is returned as it is, while the prefab's name goes through
            // Localization. Description, by contrast, localizes the text from both sources.
            return _serverBalance != null && !string.IsNullOrEmpty(_serverBalance.Name)
                ? _serverBalance.Name
                : (_clientEquipmentInfo != null ? Localization.GetText(_clientEquipmentInfo.GetEquipmentName(), false) : string.Empty);
        }
    }

    public string Description
    {
        get
        {
            return _serverBalance != null && !string.IsNullOrEmpty(_serverBalance.Description)
                ? Localization.GetText(_serverBalance.Description, false)
                : (_clientEquipmentInfo != null ? Localization.GetText(_clientEquipmentInfo.GetEquipmentDesc(), false) : string.Empty);
        }
    }

    public bool IsValid
    {
        // Requires both a prefab exposing IEquipmentInfo and a server type. Clone relies on this
        // to reject levels or ranks that do not exist.
        get { return _clientEquipmentInfo != null && _serverType != null; }
    }

    public string AbilityUpgradeType
    {
        get
        {
            // Returns null, not an empty string, when there is no upgrade type.
            return _serverBalance != null && !_serverBalance.UpgradeType.IsNullOrEmpty() ? _serverBalance.UpgradeType : null;
        }
    }

    public int ShieldHp
    {
        get
        {
            // A server ShieldHp that is not positive counts as missing, so the energy shield and
            // then the DamageController supply the value. The int casts truncate, so 249.9 becomes
            // 249.
            if (_serverBalance != null && _serverBalance.ShieldHp > 0)
            {
                return (int)_serverBalance.ShieldHp;
            }
            else if (_shieldSource != null)
            {
                return (int)_shieldSource.MaxHp;
            }
            else if (_damageController != null)
            {
                return (int)_damageController.maxHP;
            }

            return 0;
        }
    }

    public float ShieldRegenRate
    {
        get
        {
            // Only energy shields have a client fallback; a plain DamageController shield reports
            // 0 regen.
            if (_serverBalance != null && _serverBalance.ShieldRegen > 0)
            {
                return _serverBalance.ShieldRegen;
            }
            else if (_shieldSource != null)
            {
                return _shieldSource.RestoreRate;
            }
            
            return 0f;
        }
    }
    
    private int GetSlotFlags()
    {
        // When balance data exists, its bitmask is used even if it is zero, and then the item fits
        // no slot.
        return _serverBalance != null
                ? _serverBalance.FlagBitmask
                : (int)(_clientEquipmentInfo != null ? _clientEquipmentInfo.GetSuitFlags() : EquipmentFlags.None);
    }

    public bool IsNew
    {
        get { return _serverEquipmentInfo == null; }
    }

    public int DisplayLevel
    {
        // Without a server type, this falls back to the raw Level.
        get { return _serverType != null ? _serverType.displayLevel : Level; }
    }

    private int SlotNumber
    {
        // -1 marks an item that is in no slot or has no server instance.
        get { return _serverEquipmentInfo != null ? _serverEquipmentInfo.slotNumber : -1; }
    }
    
    public bool IsEquipped
    {
        // Equipped means the item is owned (its server id is non-empty) and has a slot number of 0
        // or more.
        get { return (SlotNumber >= 0 && !string.IsNullOrEmpty(Id)); }
    }

    public bool IsEquipable(int slotFlags)
    {
        return IsEquipSuitSlotFlags(GetSlotFlags(), slotFlags);
    }

    /// <summary>
    /// A slot accepts the item only if the bits the two share include at least one bit from each of
    /// the three masks below. Sharing bits in only one or two of the groups returns false.
    /// </summary>
    private static bool IsEquipSuitSlotFlags(int equipmentFlags, int slotFlags)
    {
        int equippableSlot = equipmentFlags & slotFlags;

        if (equippableSlot == 0)
        {
            return false;
        }

        int placeLocationFlags = (equippableSlot & 63);
        int placeTypeFlags = (equippableSlot & 896);
        int iconGroupFlags = (equippableSlot & 14336);

        if (placeLocationFlags == 0 || placeTypeFlags == 0 || iconGroupFlags == 0)
        {
            return false;
        }

        return true;
    }

    public int UpgradeSCCost
    {
        // Upgrade prices come from the owned instance when there is one, otherwise from the server
        // type, and otherwise 0; the getters below follow the same order.
        get { return _serverEquipmentInfo != null ? _serverEquipmentInfo.softUpgradeCost : (_serverType != null ? _serverType.softUpgradeCost : 0); }
    }

    public int UpgradeHCCost
    {
        get { return _serverEquipmentInfo != null ? _serverEquipmentInfo.hardUpgradeCost : (_serverType != null ? _serverType.hardUpgradeCost : 0); }
    }

    private int upgradeSkipHCCost
    {
        // Server-quoted skip price. GetUpgradeSkipHCCost uses it only after the remaining time
        // reaches zero.
        get { return _serverUpgradeInfo != null ? _serverUpgradeInfo.skipHardCost : 0; }
    }

    public int FastUpgradeHCCost
    {
        get { return _serverEquipmentInfo != null ? _serverEquipmentInfo.hardFastUpgradeCost : (_serverType != null ? _serverType.hardFastUpgradeCost : 0); }
    }
    public float UpgradeTime
    {
        get { return _serverEquipmentInfo != null ? _serverEquipmentInfo.upgradeTime : (_serverType != null ? _serverType.upgradeTime : 0); }
    }

    public int MinPlayerLevel
    {
        // Defaults to level 1 when no server type is known.
        get { return _serverType != null ? _serverType.minPlayerLevel : 1; }
    }



    public bool IsUpgradable
    {
        // A promotion counts only while item promotion is enabled globally in PromotionUtils.
        get { return (_hasUpgrade || (_hasPromote && PromotionUtils.IsItemPromotionEnabled)); }
    }

    public bool NextUpgradeRank
    {
        // True only when the next step is an allowed promotion to a new rank. CloneNextLevel uses
        // it to choose between the next rank's start item and Level + 1.
        get { return IsUpgradable && _serverType != null && _serverType.NextUpgradeRank; }
    }

    public Price Cost
    {
        get { return new Price(_serverType); }
    }

    public int LeagueScoreLimit
    {
        get { return _serverType != null ? _serverType.leagueScore : 0; }
    }

    public UpgradeType GetUpgradeType()
    {
        return UpgradeType.EQUIPMENT;
    }

    public Price GetUpgradeCost()
    {
        // Normal upgrades cost soft currency only, while the skip and fast-upgrade prices below
        // cost hard currency only.
        return new Price(UpgradeSCCost, 0);
    }

    public Price GetUpgradeSkipCost()
    {
        return new Price(0, GetUpgradeSkipHCCost());
    }


    public Price GetUpgradeFastCost()
    {
        return new Price(0, FastUpgradeHCCost);
    }


    public int GetUpgradeSkipHCCost()
    {
        // While an upgrade is running, the skip price is computed from the remaining seconds. Once
        // the remaining time is zero or less, the server-quoted value is used instead.
        var restSec = UpgradeRestTimeSec;
        return restSec > 0
                    ? UIUtils.GetSkipUpgradeCost(restSec)
                    : upgradeSkipHCCost;
    }

    public float UpgradeRestTimeSec
    {
        get { return ServerTimeUtils.GetUpgradeRestTime(_serverUpgradeInfo); }
    }

    public IUpgradableItem Clone(int level, int rank)
    {
        // The clone starts from this item's server instance when there is one (otherwise from
        // TypeId), and the object initializer then replaces the level and rank that the
        // constructor used, so UpdateInternalFields has to run again.
        var item = _serverEquipmentInfo != null
            ? new EquipmentFullInfo(_serverEquipmentInfo)
        {
            Level = level, 
            Rank = rank
        }
            : new EquipmentFullInfo(TypeId, level, rank);
        item.UpdateInternalFields();
        this._serverEquipmentInfo = Player.equipment.GetServerEquipment(this.Id); // update item state
        // A clone with no matching server type or prefab is dropped and this instance is returned,
        // so a caller at the top or bottom level gets the same item back.
        return item.IsValid ? (IUpgradableItem) item : this;
    }

    public IUpgradableItem CloneNextLevel()
    {
        // At a rank boundary, the next item is the next rank's start equipment rather than Level +
        // 1. For example, an item at rank 2 with NextUpgradeRank true yields the start item of
        // rank 3.
        return NextUpgradeRank 
            ? EquipmentAdapter.GetStartEquipment(TypeId, Rank + 1) 
            : Clone(Level + 1, Rank);
    }

    public IUpgradableItem ClonePrevLevel()
    {
        // From level 1, this steps down to the top equipment of the previous rank. From level 4 at
        // rank 2, it clones level 3 at rank 2.
        return Level == 1 
            ? EquipmentAdapter.GetTopEquipment(TypeId, Rank - 1) 
            : Clone(Level - 1, Rank);
    }

    public Price GetSaleCost()
    {
        // The soft sell price is cast to int, which drops any fraction, and is 0 without a server
        // type.
        int saleSCReward = _serverType != null ? (int) _serverType.sellSoftPrice : 0;
        return new Price(saleSCReward);
    }

    /// <summary>
    /// Shows error popup if item can't be sold.
    /// </summary>
    public bool CanSell(bool showError = false)
    {
        // Only NONE counts as sellable, and the popup is shown only when the caller asks for it.
        ResponseError errorCode = CanBeSoldOrWhyNot();
        if (errorCode == ResponseError.NONE)
        {
            return true;
        }

        if (showError)
        {
            MenuContext.SaleController.ShowErrorPopup(errorCode);
        }

        return false;
    }

    public void Sell(Action<SellResponse> onSuccess, ErrorCallback onFail)
    {
        // The same rules as CanSell are checked locally first. A blocked sale is reported through
        // onFail with status 0, and no request is sent.
        ResponseError error = CanBeSoldOrWhyNot();
        if (error != ResponseError.NONE)
        {
            onFail(0, error, null);
            return;
        }
        
        RestApiClient.EquipmentResource.Sell(_serverEquipmentInfo.id, onSuccess, onFail);
    }


    /// <summary>
    /// The checks run in a fixed order and the first failure is returned: missing from
    /// SaleController's sellable list, sales disabled for the player, an upgrade still running, the
    /// item equipped, and finally a free matching slot in the garage.
    /// </summary>
    private BattleMechs.Client.Message.ResponseError CanBeSoldOrWhyNot()
    {
        if (SaleController.FindSellable(UpgradeType.EQUIPMENT, this.Id) == null)
        {
            return ResponseError.CAN_NOT_BE_SOLD;
        }
        if (!Player.serverCustomParamsData.itemsSaleEnabled)
        {
            return ResponseError.CAN_NOT_BE_SOLD_EQUIPPED;
        }
        if (_serverUpgradeInfo != null && UpgradeRestTimeSec > 0)
        {
            return ResponseError.CAN_NOT_BE_SOLD_UPGRADED;
        }
        if (IsEquipped)
        {
            return ResponseError.CAN_NOT_BE_SOLD_EQUIPPED;
        }
        //another equipable place on some mech
        var mechs = Player.garage.GetMechsFullInfos();
        for (int i = 0; i < mechs.Count; i++)
        {
            var mech = mechs[i];
            // Only mechs that sit in a garage slot and are not fully equipped are checked. An
            // empty available slot that fits this item blocks the sale.
            if (mech.GarageSlotIndex < 0) continue;
            if (mech.IsFullyEquipped) continue;

            for (int slotIndex = 0; slotIndex < mech.AvailableSlotsCount; slotIndex++)
            {
                if (IsEquipable((int)mech.GetSlotFlags(slotIndex)))
                {
                    if (mech.GetEquipmentInSlot(slotIndex) == null) return ResponseError.CAN_NOT_BE_SOLD_EQUIPPED_FREE_GARAGE;
                }
            }
        }
        return ResponseError.NONE;
    }

    public float GetMaxDamage()
    {
        // The priority is a parsable DamageUI string, then DamagePerParticle times
        // ParticlesPerShot, then configurator values, then the weapon component. For example, 12
        // per particle with 5 particles gives 60, and an unparsable DamageUI falls through to the
        // next rule.
        if (_serverBalance != null)
        {
            if (!string.IsNullOrEmpty(_serverBalance.DamageUI))
            {
                float damage;
                if (float.TryParse(_serverBalance.DamageUI, out damage))
                {
                    return damage;
                }
            }

            if (_serverBalance.DamagePerParticle > 0)
            {
                return _serverBalance.DamagePerParticle * _serverBalance.ParticlesPerShot;
            }
        }

        if (_configurator != null)
        {
            return _configurator.damage * _configurator.projectilesCount;
        }
        
        if (_weaponInfo != null)  
        {
            // Weapon damage is scaled by the maximum charge for charge guns or by projectiles per
            // shot for particle guns, and otherwise by 1.
            float mult = 1;
            if (_weaponInfo is ChargeParticleGun)
            {
                mult = (_weaponInfo as ChargeParticleGun).maxCharge;
            }
            else if(_weaponInfo is ParticleGun)
            {
                mult = (_weaponInfo as ParticleGun).numProjectilesPerShot;
            }

            return _weaponInfo.Damage * mult; 
        }

        return 0f;
    }

    public float GetReloadTime()
    {
        // Same priority as GetMaxDamage: the ReloadUI text first, then a positive ReloadInterval,
        // then the configurator, then the weapon component.
        if (_serverBalance != null)
        {

            if (!string.IsNullOrEmpty(_serverBalance.ReloadUI))
            {
                float reloadTime;
                if (float.TryParse(_serverBalance.ReloadUI, out reloadTime))
                {
                    return reloadTime;
                }
            }

            if (_serverBalance.ReloadInterval > 0)
            {
                return (float)_serverBalance.ReloadInterval;
            }
        }

        if (_configurator != null)
        {
            return _configurator.reloadTime;
        }

        if (_weaponInfo != null)
        {
                var shootingWeapon = _weaponInfo as ShootingWeapon;
                if (shootingWeapon != null)
                {
                    // The client fallback is the time to refill the whole magazine. For example, a
                    // capacity of 30, an interval of 2 and 1 round per interval gives 30 * 2 = 60.
                    var time = shootingWeapon.ammoCapacity * (shootingWeapon.reloadInterval / shootingWeapon.reloadAmmoPerInterval);
                    return time;
                }
        }

        return 0f;
    }

    public float GetMaxRange()
    {
        // Range has no server source and comes only from prefab components.
        if (_configurator != null)
        {
            return _configurator.maxRange;
        }

        if (_weaponInfo != null)
        {   
            var shootingWeapon = _weaponInfo as ShootingWeapon;
            if (shootingWeapon != null)
            {
                return shootingWeapon.maxRange;
            }
        }

        return 0f;
    }



    private void UpdateInternalFields()
    {
        // Clears the interface, damage, shield and weapon fields first, so a type without a prefab
        // does not keep the previous type's components.
        _clientEquipmentInfo = null;
        _damageController = null;
        _shieldSource = null;
        _weaponInfo = null;

        _serverType = EquipmentAdapter.GetServerEquipmentType(TypeId, Level, Rank);
        _serverBalance = Game.Core.ApplicationContext.ServerBalanceService.GetEquipData(TypeId, Level, Rank);
        
        // The prefab is looked up by TypeId alone, so level and rank change the server data but
        // not the client components.
        var equipmentPrefab = Game.Resource.ResourceProvider<EquipmentConfigurator>.instance.GetPrefabObject(TypeId) as GameObject;

        if (equipmentPrefab != null)
        {
            _clientEquipmentInfo = equipmentPrefab.GetComponent<IEquipmentInfo>();
            _configurator = equipmentPrefab.GetComponent<EquipmentConfigurator>();
            _damageController = equipmentPrefab.GetComponent<DamageController>();
            _shieldSource = equipmentPrefab.GetComponent<EnergyShieldSource>();
            IEquipment iface = Game.Common.Iface.FindIface<IEquipment>(equipmentPrefab);

            if (iface != null)
            {
                ReadOnlyArray<object> components = iface.components;

                // Keeps the first IWeapon among the interface's components and leaves the field
                // null if there is none.
                for (int i = 0; i < components.count; i++)
                {
                    _weaponInfo = components[i] as IWeapon;
                    if (_weaponInfo != null) break;
                }
            }
        }

        // Without a server type, the upgrade and promotion flags keep their earlier values.
        if (_serverType == null) return;
        
        _hasUpgrade = (!_serverType.NextUpgradeRank) && (EquipmentAdapter.GetServerEquipmentType(TypeId, Level + 1, Rank) != null);
        _hasPromote = (_serverType.NextUpgradeRank) && (EquipmentAdapter.GetServerEquipmentType(TypeId, 1, Rank + 1) != null);
    }

    public MechEquipment MakeClientMechEquipment()
    {
        // Builds a runtime equipment from FullTypeId and stamps it with this item's server id,
        // which is empty for shop items. The result is null if the built object is not a
        // MechEquipment.
        var mechEquipment = ResourceUtils.MakeEquipment(FullTypeId) as MechEquipment;
        if (mechEquipment != null)
        {
            mechEquipment.serverId = Id;
        }
        return mechEquipment;
    }
}
