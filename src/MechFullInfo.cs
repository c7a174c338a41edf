/*
 * Combines everything known about one mech: the server's instance message (id, slots, skins,
 * costs), the shop type message for its type, level and rank, server balance data, and the
 * IMechInfo component of the local prefab. Most stat getters read the balance data first, then the
 * prefab info, and then fall back to empty or zero. Whenever TypeId, Level or Rank change,
 * UpdateInternalFields must run again; the constructors, SetServerData and Clone do this. A mech
 * with no server message has an empty Id and reports IsNew. It can still be previewed, cloned
 * along the upgrade chain and spawned with default equipment. It also decides upgrade costs, sale
 * eligibility and the mapping from screen position to slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.balance;
using static BattleMechs.Client.RestApiClient;

using Game.Core;
using Game.Resource;
using Game.Utils;

using GameUI;

using UnityEngine;

using MenuContext = Game.Core.MenuContext;

public class MechFullInfo : global::Game.Resource.AbstractFullInfo, IUpgradableItem, ISellableItem, IHaveCommonInfo, IHaveName
{
	/// <summary>
	/// Each value is used as an index into the five-entry _equipmentSlotPositionsMap.
	/// </summary>
	public enum EquipmentSlotPosition
	{
		LeftTop,
		RightTop,
		Top,
		LeftBottom,
		RightBottom
	}

	/// <summary>
	/// Taken from the mech's prefab, and null when no prefab object is found.
	/// </summary>
	private IMechInfo _localMechInfo;

	private MechBalance _serverBalance;

	private MechMessage _serverMechInfo;

	private MechFullTypeMessage _mechType;

	/// <summary>
	/// Set through SetUpgrade. It drives the remaining time, IsUpgrading and the skip cost; without
	/// it those read as zero or false.
	/// </summary>
	private UpgradeResponse _serverUpgradeInfo;

	private string _skinId;

	/// <summary>
	/// Built lazily and only once by FillEquipmentSlotPositionsMap. UpdateInternalFields does not
	/// reset it.
	/// </summary>
	private int[] _equipmentSlotPositionsMap;

	/// <summary>
	/// Set in UpdateInternalFields only when the type is not at a rank boundary, so it never holds
	/// at the same time as _hasPromote.
	/// </summary>
	private bool _hasUpgrade;

	private bool _hasPromote;

	private MechFullInfo()
	{
	}

	/// <summary>
	/// An empty skin id is ignored by the SkinId setter, so _skinId stays unset.
	/// </summary>
	public MechFullInfo(string mechTypeId, int mechLevel = 1, int rank = 1, string mechSkinId = "")
	{
		TypeId = mechTypeId;
		Rank = rank;
		Level = mechLevel;
		UpdateInternalFields();
		SkinId = mechSkinId;
	}

	public MechFullInfo(MechMessage serverMech)
	{
		SetServerData(serverMech);
	}

	/// <summary>
	/// Can be called again to refresh an existing instance. Level, rank and derived data are taken
	/// from the message.
	/// </summary>
	public void SetServerData(MechMessage serverMech)
	{
		_serverMechInfo = serverMech;
		TypeId = _serverMechInfo.itemId;
		Rank = _serverMechInfo.rank;
		Level = _serverMechInfo.level;
		UpdateInternalFields();
		SkinId = _serverMechInfo.skin;
	}

	public override string Id
	{
		get
		{
			return (_serverMechInfo == null) ? string.Empty : _serverMechInfo.id;
		}
	}

	public string SkinId
	{
		get
		{
			return _skinId;
		}
		set
		{
			// A null or empty value keeps the previous skin. Any other value is stored combined
			// with TypeId into a full skin id.
			if (!string.IsNullOrEmpty(value))
			{
				_skinId = AbstractFullInfo.FullSkinId(TypeId, value);
			}
		}
	}

	public void SetUpgrade(UpgradeResponse upgrade)
	{
		_serverUpgradeInfo = upgrade;
	}

	public MechBalance GetBalance()
	{
		return _serverBalance;
	}

	public override string Name
	{
		get
		{
			// A balance name is returned without localization. The prefab's model name goes
			// through Localization.GetText.
			if (_serverBalance != null && !string.IsNullOrEmpty(_serverBalance.Name))
			{
				return _serverBalance.Name;
			}
			return (_localMechInfo == null) ? string.Empty : global::Game.Localization.Localization.GetText(_localMechInfo.GetModelName(), false);
		}
	}

	public string Description
	{
		get
		{
			if (_serverBalance != null && !string.IsNullOrEmpty(_serverBalance.Description))
			{
				return global::Game.Localization.Localization.GetText(_serverBalance.Description, false);
			}
			return (_localMechInfo == null) ? string.Empty : global::Game.Localization.Localization.GetText(_localMechInfo.GetModelDesc(), false);
		}
	}

	public float Speed
	{
		get
		{
			if (_serverBalance != null)
			{
				return _serverBalance.MoveSpeed;
			}
			return (_localMechInfo == null) ? 0f : _localMechInfo.GetAverageSpeed();
		}
	}

	public int HealthPoints
	{
		get
		{
			if (_serverBalance != null)
			{
				return _serverBalance.HealthPoints;
			}
			return (_localMechInfo == null) ? 0 : ((int)_localMechInfo.GetMaxHP());
		}
	}

	public string GetAbilityName()
	{
		if (_serverBalance != null && !string.IsNullOrEmpty(_serverBalance.AbilityKey))
		{
			return _serverBalance.AbilityKey;
		}
		return (_localMechInfo == null) ? string.Empty : _localMechInfo.GetAbilityName();
	}

	public string GetAbilityIcon()
	{
		if (_serverBalance != null && !string.IsNullOrEmpty(_serverBalance.AbilityIcon))
		{
			return _serverBalance.AbilityIcon;
		}
		return (_localMechInfo == null) ? string.Empty : _localMechInfo.GetAbilityIcon();
	}

	public bool IsValid
	{
		get
		{
			return _localMechInfo != null && _mechType != null;
		}
	}

	public EquipmentFlags GetSlotFlags(int slotIdx)
	{
		if (_serverBalance != null && _serverBalance.EquipSlotFlags != null)
		{
			// A slot index past the end of the balance list gives no flags (0).
			return (EquipmentFlags)((slotIdx >= _serverBalance.EquipSlotFlags.Count) ? 0 : _serverBalance.EquipSlotFlags[slotIdx]);
		}
		return (_localMechInfo == null) ? default(EquipmentFlags) : _localMechInfo.GetSlotFlags(slotIdx);
	}

	public EquipmentFlags GetPrimarySlotType(int slotIdx)
	{
		// Priority is Heavy, then Mid, then Ability, and Regular otherwise. Example: Heavy|Ability
		// gives SlotHeavy, and no flags at all give SlotRegular.
		EquipmentFlags slotFlags = GetSlotFlags(slotIdx);
		if ((slotFlags & EquipmentFlags.SlotHeavy) != 0)
		{
			return EquipmentFlags.SlotHeavy;
		}
		if ((slotFlags & EquipmentFlags.SlotMid) != 0)
		{
			return EquipmentFlags.SlotMid;
		}
		return ((slotFlags & EquipmentFlags.SlotAbility) == 0) ? EquipmentFlags.SlotRegular : EquipmentFlags.SlotAbility;
	}

	public string NameColorized()
	{
		return PromotionUtils.GetRankNameColorizedString(Rank, Name);
	}

	public bool IsNew
	{
		get
		{
			return _serverMechInfo == null;
		}
	}

	public int GarageSlotIndex
	{
		get
		{
			return (_serverMechInfo != null) ? _serverMechInfo.hangarSlot : (-1);
		}
	}

	public bool IsFullyEquipped
	{
		get
		{
			// Compares the number of entries in the server slot list with the available slot
			// count. It is false for a mech with no server data.
			return _serverMechInfo != null && _serverMechInfo.slots.Count >= AvailableSlotsCount;
		}
	}

	public int AvailableSlotsCount
	{
		get
		{
			if (_serverBalance != null && _serverBalance.EquipSlotFlags != null)
			{
				return _serverBalance.EquipSlotFlags.Count;
			}
			return (_localMechInfo == null) ? 0 : _localMechInfo.GetSlotsCount();
		}
	}

	public EquipmentFullInfo GetEquipmentInSlot(int slotIdx)
	{
		if (_serverMechInfo != null)
		{
			foreach (SlotsKeyValuePair slotsKeyValuePair in _serverMechInfo.slots)
			{
				// An entry with an empty typeId counts as an empty slot. Otherwise the owned
				// equipment is looked up by its instance id.
				if (slotsKeyValuePair.key == slotIdx && !string.IsNullOrEmpty(slotsKeyValuePair.value.typeId))
				{
					return Player.equipment.GetEquipmentById(slotsKeyValuePair.value.id);
				}
			}
		}
		return null;
	}

	public List<SlotsKeyValuePair> MountedEquipmentAsSlotsKeyValuePair
	{
		get
		{
			return _serverMechInfo.slots;
		}
	}

	public void LocalSetEquipmentInSlot(int slotIdx, EquipmentFullInfo item)
	{
		if (_serverMechInfo != null)
		{
			foreach (SlotsKeyValuePair slotsKeyValuePair in _serverMechInfo.slots)
			{
				// Changes only an existing entry with this key and never adds one. Clearing nulls
				// typeId and id but leaves level as it was.
				if (slotsKeyValuePair.key == slotIdx)
				{
					if (item != null)
					{
						slotsKeyValuePair.value.typeId = item.TypeId;
						slotsKeyValuePair.value.level = item.Level;
						slotsKeyValuePair.value.id = item.Id;
					}
					else
					{
						slotsKeyValuePair.value.typeId = null;
						slotsKeyValuePair.value.id = null;
					}
				}
			}
		}
	}

	public Collection<string> AcquiredSkins
	{
		get
		{
			return (_serverMechInfo == null) ? null : _serverMechInfo.acquiredSkins;
		}
	}

	public Price Cost
	{
		get
		{
			return new Price(_mechType);
		}
	}

	public int LeagueScoreLimit
	{
		get
		{
			return (_mechType == null) ? 0 : _mechType.leagueScore;
		}
	}

	public int UpgradeSCCost
	{
		get
		{
			// Costs from the owned instance win over the type's defaults.
			if (_serverMechInfo != null)
			{
				return _serverMechInfo.softUpgradeCost;
			}
			return (_mechType == null) ? 0 : _mechType.softUpgradeCost;
		}
	}

	public int UpgradeHCCost
	{
		get
		{
			if (_serverMechInfo != null)
			{
				return _serverMechInfo.hardUpgradeCost;
			}
			return (_mechType == null) ? 0 : _mechType.hardUpgradeCost;
		}
	}

	public int FastUpgradeHCCost
	{
		get
		{
			if (_serverMechInfo != null)
			{
				return _serverMechInfo.hardFastUpgradeCost;
			}
			return (_mechType == null) ? 0 : _mechType.hardFastUpgradeCost;
		}
	}

	public bool IsUpgrading
	{
		get
		{
			// Derived from the remaining time, so it turns false once the server-time end has
			// passed, without any callback.
			return UpgradeRestTimeSec > 0f;
		}
	}

	public float UpgradeTime
	{
		get
		{
			if (_serverMechInfo != null)
			{
				return (float)_serverMechInfo.upgradeTime;
			}
			return (_mechType == null) ? 0f : ((float)_mechType.upgradeTime);
		}
	}

	public float UpgradeRestTimeSec
	{
		get
		{
			return (_serverUpgradeInfo == null) ? 0f : ServerTimeUtils.GetUpgradeRestTime(_serverUpgradeInfo);
		}
	}

	private int UpgradeSkipHC
	{
		get
		{
			return (_serverUpgradeInfo == null) ? 0 : _serverUpgradeInfo.skipHardCost;
		}
	}

	public bool IsUpgradable
	{
		get
		{
			// A promotion counts only while item promotion is enabled globally.
			return _hasUpgrade || (_hasPromote && PromotionUtils.IsItemPromotionEnabled);
		}
	}

	public bool NextUpgradeRank
	{
		get
		{
			// True when the next step is a promotion to the next rank instead of the next level.
			return this.IsUpgradable && _mechType != null && _mechType.NextUpgradeRank;
		}
	}

	public List<SlotsKeyValuePair> DefaultEquipmentAsSlotsKeyValuePair
	{
		get
		{
			return _mechType.defaultEquipments;
		}
	}

	public int MinPlayerLevel
	{
		get
		{
			return (_mechType != null) ? _mechType.minPlayerLevel : 1;
		}
	}

	public int DisplayLevel
	{
		get
		{
			return (_mechType != null) ? _mechType.displayLevel : Level;
		}
	}

	public bool IsPremium
	{
		get
		{
			return _mechType != null && _mechType.isPremium;
		}
	}

	public Price GetUpgradeCost()
	{
		return new Price(UpgradeSCCost);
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
		// While an upgrade is running, the skip cost comes from the remaining seconds. Otherwise
		// it is the server's skipHardCost, or 0 without upgrade info.
		float upgradeRestTimeSec = UpgradeRestTimeSec;
		return (!(upgradeRestTimeSec > 0f)) ? UpgradeSkipHC : UIUtils.GetSkipUpgradeCost(upgradeRestTimeSec);
	}

	public IUpgradableItem Clone(int level, int rank)
	{
		// Builds the copy from the server message or from the type, then overrides level and rank
		// and recomputes its derived fields.
		MechFullInfo mechFullInfo = (_serverMechInfo != null) ? new MechFullInfo(_serverMechInfo) : new MechFullInfo(TypeId, level, rank, SkinId);
		mechFullInfo.Level = level;
		mechFullInfo.Rank = rank;
		mechFullInfo.UpdateInternalFields();
		// Also re-reads this instance's server message from the garage by Id, so calling Clone
		// refreshes the original too.
		_serverMechInfo = Player.garage.GetMechById(Id);
		// A clone with no prefab info or type message is not returned; the method returns this.
		return (!mechFullInfo.IsValid) ? this : mechFullInfo;
	}

	public IUpgradableItem CloneNextLevel()
	{
		// Example: level 5 of rank 1 at a rank boundary yields the start mech of rank 2. Otherwise
		// it yields level 6 of rank 1.
		return (!NextUpgradeRank) ? Clone(Level + 1, Rank) : ShopMechsService.GetStartMech(TypeId, Rank + 1, SkinId);
	}

	public IUpgradableItem ClonePrevLevel()
	{
		// Example: level 1 of rank 2 yields the top mech of rank 1. Level 4 yields level 3 of the
		// same rank.
		return (Level != 1) ? Clone(Level - 1, Rank) : ShopMechsService.GetTopMech(TypeId, Rank - 1, SkinId);
	}

	private void FillEquipmentSlotPositionsMap()
	{
		// Runs once. Without prefab info the map stays null.
		if (_equipmentSlotPositionsMap != null || _localMechInfo == null)
		{
			return;
		}
		_equipmentSlotPositionsMap = new int[]
		{
			-1,
			-1,
			-1,
			-1,
			-1
		};
		// The slot count always comes from the prefab, while the flags come from GetSlotFlags,
		// which prefers balance data. A slot starts free only if it takes regular, heavy or mid
		// weapons, so ability-only slots are never placed.
		BitArray freeWeaponSlots = new BitArray(_localMechInfo.GetSlotsCount(), true);
		for (int i = 0; i < _localMechInfo.GetSlotsCount(); i++)
		{
			EquipmentFlags slotFlags = GetSlotFlags(i);
			freeWeaponSlots[i] = (slotFlags & (EquipmentFlags.SlotRegular | EquipmentFlags.SlotHeavy | EquipmentFlags.SlotMid)) != (EquipmentFlags)0;
		}
		// The first two left-side slots become LeftTop and LeftBottom. Each one is marked used, so
		// the right-side query and the Top search skip it.
		List<int> leftSlots = _localMechInfo.GetSlotsByPos(EquipmentPositionsMap.Left, freeWeaponSlots);
		if (leftSlots.Count >= 1)
		{
			_equipmentSlotPositionsMap[(int)EquipmentSlotPosition.LeftTop] = leftSlots[0];
			freeWeaponSlots[leftSlots[0]] = false;
		}
		if (leftSlots.Count >= 2)
		{
			_equipmentSlotPositionsMap[(int)EquipmentSlotPosition.LeftBottom] = leftSlots[1];
			freeWeaponSlots[leftSlots[1]] = false;
		}
		List<int> rightSlots = _localMechInfo.GetSlotsByPos(EquipmentPositionsMap.Right, freeWeaponSlots);
		if (rightSlots.Count >= 1)
		{
			_equipmentSlotPositionsMap[(int)EquipmentSlotPosition.RightTop] = rightSlots[0];
			freeWeaponSlots[rightSlots[0]] = false;
		}
		if (rightSlots.Count >= 2)
		{
			_equipmentSlotPositionsMap[(int)EquipmentSlotPosition.RightBottom] = rightSlots[1];
			freeWeaponSlots[rightSlots[1]] = false;
		}
		// Top takes the lowest-index weapon slot still free. Example: if the left query returns
		// [0,1] and the right returns [2,3] out of five weapon slots, then Top is 4. A position
		// with no slot stays -1.
		int topSlot = -1;
		for (int j = 0; j < freeWeaponSlots.Count; j++)
		{
			if (freeWeaponSlots[j])
			{
				topSlot = j;
				break;
			}
		}
		_equipmentSlotPositionsMap[(int)EquipmentSlotPosition.Top] = topSlot;
	}

	public int GetSlotIndex(EquipmentSlotPosition slotPosition)
	{
		this.FillEquipmentSlotPositionsMap();
		// Returns 0 when there is no map (no prefab info). When a map exists, an unfilled position
		// gives -1.
		return (_equipmentSlotPositionsMap != null) ? _equipmentSlotPositionsMap[(int)slotPosition] : 0;
	}

	public UpgradeType GetUpgradeType()
	{
		return UpgradeType.Mech;
	}

	public Price GetSaleCost()
	{
		// The sell price is cast to int, and it is 0 without a type message.
		int count = (_mechType == null) ? 0 : ((int)_mechType.sellSoftPrice);
		return new Price((long)count);
	}

	public bool CanSell(bool showError = false)
	{
		ResponseError responseError = CanBeSoldOrWhyNot();
		if (responseError == ResponseError.NoErrors)
		{
			return true;
		}
		if (showError)
		{
			MenuContext.SaleController.ShowErrorPopup(responseError);
		}
		return false;
	}

	public void Sell(Action<SellResponse> onSuccess, ErrorCallback onFail)
	{
		ResponseError responseError = CanBeSoldOrWhyNot();
		if (responseError != ResponseError.NoErrors)
		{
			// A failed local check goes to onFail with error code 0 and no message, and no request
			// is sent.
			onFail(0, responseError, null);
		}
		else
		{
			RestApiClient.MechResource.Sell(_serverMechInfo.id, onSuccess, onFail);
		}
	}

	private ResponseError CanBeSoldOrWhyNot()
	{
		// The checks run in order and the first failure is returned: not listed as sellable, sales
		// disabled, upgrade in progress, installed in a hangar slot, then the preset count check.
		if (SaleController.FindSellable(UpgradeType.Mech, Id) == null)
		{
			return ResponseError.PlayerResourceNotFound;
		}
		if (!Player.serverCustomParamsData.itemsSaleEnabled)
		{
			return ResponseError.BmBS_SellForbidden;
		}
		if (this.UpgradeRestTimeSec > 0f)
		{
			return ResponseError.BmBS_SellInUpgrade;
		}
		if (_serverMechInfo.hangarSlot > -1)
		{
			return ResponseError.BmBS_SellForbidden;
		}
		// Selling is allowed only when the garage's mech slot count is not greater than the number
		// of mechs across presets; otherwise BmBS_SellPresetAloneMech is returned.
		return (Player.garage.MechSlotsCount <= MenuContext.GaragePresetsService.GetPresetMechsCount()) ? ResponseError.NoErrors : ResponseError.BmBS_SellPresetAloneMech;
	}

	private void UpdateInternalFields()
	{
		// Type, balance and prefab info are all looked up again for the current TypeId, Level and
		// Rank. _hasUpgrade and _hasPromote are recomputed only when a type message exists.
		_mechType = ShopMechsService.GetMechFullTypeMessage(TypeId, Level, Rank);
		_serverBalance = global::Game.Core.ApplicationContext.ServerBalanceService.GetMechData(TypeId, Level, Rank);
		GameObject gameObject = global::Game.Resource.ResourceProvider<global::Game.MechConfigurator>.instance.GetPrefabObject(TypeId) as GameObject;
		_localMechInfo = ((!(gameObject != null)) ? null : gameObject.GetComponent<IMechInfo>());
		if (_mechType == null)
		{
			return;
		}
		// An upgrade needs level+1 of the same rank to exist. A promotion needs level 1 of rank+1
		// to exist, and only at a rank boundary.
		_hasUpgrade = (!_mechType.NextUpgradeRank && ShopMechsService.GetMechFullTypeMessage(TypeId, Level + 1, Rank) != null);
		_hasPromote = (_mechType.NextUpgradeRank && ShopMechsService.GetMechFullTypeMessage(TypeId, 1, Rank + 1) != null);
	}

	public IResource CreateMech()
	{
		IResource result = null;
		// An owned mech is spawned from its server message with its actual equipment. An unowned
		// one is spawned from its type with the default equipment, or null equipment when there is
		// no type message.
		if (_serverMechInfo != null)
		{
			result = HangarMechFactory.SpawnMech(_serverMechInfo);
		}
		else if (!string.IsNullOrEmpty(this.TypeId))
		{
			List<SlotsKeyValuePair> mechEquipmentList = (_mechType == null) ? null : this.DefaultEquipmentAsSlotsKeyValuePair;
			result = HangarMechFactory.SpawnMech(this, mechEquipmentList);
		}
		return result;
	}

	public HangarMechResourceHolder CreateMechAsync()
	{
		HangarMechResourceHolder result = null;
		if (_serverMechInfo != null)
		{
			result = HangarMechFactory.SpawnMechAsync(_serverMechInfo);
		}
		else if (!string.IsNullOrEmpty(this.TypeId))
		{
			// The async path passes FullTypeId and reads the default equipment straight from
			// _mechType.
			result = HangarMechFactory.SpawnMechAsync(base.FullTypeId, null, _mechType.defaultEquipments);
		}
		return result;
	}
}
