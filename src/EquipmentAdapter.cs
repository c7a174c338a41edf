/*
 * Keeps two caches and serves equipment lookups from them: a static catalogue of equipment types
 * (id, level, rank, shop and unlock data) shared by all instances, and this instance's list of the
 * player's owned items with their mech and slot placement. Static methods filter the catalogue for
 * the shop, level-up unlocks and top levels. Instance methods look up owned items by mech or slot
 * and wrap them in EquipmentFullInfo, adding the player's latest upgrade. The REST methods (load,
 * equip, unequip, add, refresh) change the local list only after the server reports success.
 * SetServerEquipmentTypes must run before GetServerEquipmentType or GetTopEquipment, and
 * SetPlayerData or LoadEquipment before the instance lookups.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Core;
using Scripts.Utils;
using System.Linq;

using static BattleMechs.Client.RestApiClient;
public class EquipmentAdapter
{
	/// <summary>
	/// Raised only by AddNewItem, after the new item has been fetched, placed in its slot and
	/// passed to the caller's onSuccess.
	/// </summary>
	public event Action<EquipmentFullInfo> equipmentBoughtEvent;

	private string _selectedMechId;
	/// <summary>
	/// Owned items as the server reported them; a slotNumber below zero marks an unequipped item,
	/// which is how UpdateEquippedItem frees a slot. Null until SetPlayerData or LoadEquipment
	/// assigns it.
	/// </summary>
	private List<Equipment> _serverEquipment;
	/// <summary>
	/// Handles for AddNewItem's two chained requests; each is released or cleared once its request
	/// answers.
	/// </summary>
	private Holder _addReqHolder;
	private Holder _getReqHolder;
	/// <summary>
	/// Static, so every adapter sees the same catalogue; null until SetServerEquipmentTypes is
	/// called.
	/// </summary>
	private static List<EquipmentFullTypeMessage> _serverEquipmentTypes = null;

	public string selectedMechId
	{
		get { return _selectedMechId; }
		set { _selectedMechId = value; }
	}

	/// <summary>
	/// Takes the first level-1 entry with this id in list order, whatever its rank; null when the
	/// catalogue is unset or has no match.
	/// </summary>
	public static EquipmentFullTypeMessage GetServerEquipmentByClassId(string classId)
	{
		return _serverEquipmentTypes != null
			       ? _serverEquipmentTypes.FirstOrDefault(t => t.level == 1 && t.id == classId)
			       : null;
	}

	/// <summary>
	/// Lists shop items as their base version (level 1, rank 1), then keeps only those valid and
	/// equipable under the slot flags, which are passed on as an int.
	/// </summary>
	public static List<EquipmentFullInfo> GetShopEquipment(EquipmentFlags slotFlags)
	{
		List<EquipmentFullInfo> equipment = new List<EquipmentFullInfo>();
		if (_serverEquipmentTypes != null)
		{
			foreach (EquipmentFullTypeMessage equipmentFullTypeMessage in _serverEquipmentTypes)
			{
				if (equipmentFullTypeMessage.inShop && equipmentFullTypeMessage.level == 1 &&
				    equipmentFullTypeMessage.rank == 1)
				{
					EquipmentFullInfo equipmentFullInfo = new EquipmentFullInfo(equipmentFullTypeMessage.id,
					                                                            equipmentFullTypeMessage.level,
					                                                            equipmentFullTypeMessage.rank);
					if (equipmentFullInfo.IsEquipable((int) slotFlags) && equipmentFullInfo.IsValid)
					{
						equipment.Add(equipmentFullInfo);
					}
				}
			}
		}
		return equipment;
	}

	public static EquipmentFullTypeMessage GetServerEquipmentType(string typeId, int level, int rank)
	{
		// Has no null check, so the catalogue must already be set.
		return _serverEquipmentTypes.Find(et => et.id == typeId && et.level == level && et.rank == rank);
	}

	public static EquipmentFullInfo GetStartEquipment(string id, int rank)
	{
		// Built straight from the arguments at level 1, without consulting the catalogue.
		return new EquipmentFullInfo(id, 1, rank);
	}

	/// <summary>
	/// Keeps the highest level for this id and rank, and the first entry wins a tie because the
	/// test is strictly greater. With levels 1, 3, 2 in the list, the result is level 3. Returns
	/// null when nothing matches.
	/// </summary>
	public static EquipmentFullInfo GetTopEquipment(string id, int rank)
	{
		int topLevel = 0;
		EquipmentFullTypeMessage topEquipFullType = null;
		foreach (EquipmentFullTypeMessage eqType in _serverEquipmentTypes)
		{
			if (eqType.id == id && eqType.rank == rank && eqType.level > topLevel)
			{
				topEquipFullType = eqType;
				topLevel = eqType.level;
			}
		}
		return topEquipFullType != null
			       ? new EquipmentFullInfo(topEquipFullType.id, topEquipFullType.level, topEquipFullType.rank)
			       : null;
	}

	/// <summary>
	/// Finds shop items whose minPlayerLevel equals newLevel exactly, using their level-1 entries,
	/// and always builds them at rank 1.
	/// </summary>
	public static List<EquipmentFullInfo> GetUnlockedEquipment(int newLevel)
	{
		List<EquipmentFullInfo> result = new List<EquipmentFullInfo>();
		if (_serverEquipmentTypes != null)
		{
			foreach (EquipmentFullTypeMessage typeEq in _serverEquipmentTypes)
			{
				if (typeEq.inShop && typeEq.level == 1 && typeEq.minPlayerLevel == newLevel)
				{
					EquipmentFullInfo efi = new EquipmentFullInfo(typeEq.id, 1, 1);
					if (efi.IsValid)
						result.Add(efi);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Reports upgrade levels unlocked at exactly newLevel. prementionedEquip only remembers the
	/// last accepted id, so it drops repeats that follow each other: for matching entries A2, A3,
	/// B2, A4 the result is A2, B2, A4.
	/// </summary>
	public static List<EquipmentFullInfo> GetUnlockedEquipmentUpgrades(int newLevel)
	{
		List<EquipmentFullInfo> result = new List<EquipmentFullInfo>();
		string prementionedEquip = string.Empty;
		if (_serverEquipmentTypes != null)
		{
			foreach (EquipmentFullTypeMessage typeEq in _serverEquipmentTypes)
			{
				if (typeEq.inShop && typeEq.level > 1 && prementionedEquip != typeEq.id &&
				    typeEq.minPlayerLevel == newLevel)
				{
					prementionedEquip = typeEq.id;
					EquipmentFullInfo efi = new EquipmentFullInfo(typeEq.id, typeEq.level, typeEq.rank);
					if (efi.IsValid)
						result.Add(efi);
				}
			}
		}
		return result;
	}

	public void SetPlayerData(FullPlayer playerData)
	{
		// Stores the player's own list reference, so later additions to the cache also show up in
		// playerData.equipment.
		_serverEquipment = playerData.equipment;
	}

	/// <summary>
	/// Returns the first match, built without the upgrade lookup that GetEquipmentFullInfo applies.
	/// </summary>
	public EquipmentFullInfo GetEquipmentInSlot(string mechId, int slotIdx)
	{
		foreach (Equipment ei in _serverEquipment)
		{
			if (ei.slotNumber == slotIdx && ei.mechId == mechId)
			{
				return new EquipmentFullInfo(ei);
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the cached record itself, which UpdateEquippedItem then changes in place.
	/// </summary>
	public Equipment GetServerEquipmentInSlot(string mechId, int slotIdx)
	{
		return _serverEquipment.Find(se => se.slotNumber == slotIdx && se.mechId == mechId);
	}

	public Equipment GetServerEquipment(string equipmentId)
	{
		// A null or empty id returns null without searching; UnequipItem relies on this when it
		// passes null to UpdateEquippedItem.
		if (!string.IsNullOrEmpty(equipmentId))
		{
			return _serverEquipment.Find(se => se.id == equipmentId);
		}
		return null;
	}

	public List<EquipmentFullInfo> GetMechEquipment(string mechId)
	{
		List<EquipmentFullInfo> equipment = new List<EquipmentFullInfo>();
		// A null or empty mech id gives an empty list rather than matching items whose mechId is
		// empty.
		if (string.IsNullOrEmpty(mechId))
		{
			return equipment;
		}
		foreach (Equipment ei in _serverEquipment)
		{
			if (ei.mechId == mechId)
			{
				equipment.Add(GetEquipmentFullInfo(ei));
			}
		}
		return equipment;
	}

	/// <summary>
	/// Wraps a server record and, when player data holds upgrades, applies the last upgrade entry
	/// for this item id, so a later entry wins over an earlier one.
	/// </summary>
	public EquipmentFullInfo GetEquipmentFullInfo(Equipment serverInfo)
	{
		if (serverInfo == null)
		{
			return null;
		}
		EquipmentFullInfo efi = new EquipmentFullInfo(serverInfo);
		if (efi != null && Player.serverPlayerData != null && Player.serverPlayerData.upgrades != null)
		{
			UpgradeResponse upgradeResponse =
				Player.serverPlayerData.upgrades.FindLast(u => u.itemId == efi.Id);
			if (upgradeResponse != null)
			{
				efi.SetUpgrade(upgradeResponse);
			}
		}
		return efi;
	}

	public EquipmentFullInfo GetEquipmentById(string id)
	{
		// Null when the cache is unset, empty or holds no item with this id.
		if (_serverEquipment != null && _serverEquipment.Count > 0)
		{
			EquipmentFullInfo efi = GetEquipmentFullInfo(_serverEquipment.Find(sei => sei.id == id));
			return efi;
		}
		return null;
	}

	/// <summary>
	/// Gives every unequipped item plus every item on this mech, whatever its slot.
	/// </summary>
	public List<EquipmentFullInfo> GetFreeAndMechEquipment(string mechId)
	{
		List<EquipmentFullInfo> equipment = new List<EquipmentFullInfo>();
		foreach (Equipment ei in _serverEquipment)
		{
			bool isMechItem = ei.mechId == mechId;
			if (ei.slotNumber < 0 || isMechItem)
			{
				equipment.Add(GetEquipmentFullInfo(ei));
			}
		}
		return equipment;
	}

	/// <summary>
	/// Builds the choice list for one slot: unequipped items that fit allowedFlags, sorted by level
	/// from highest to lowest, with the item now in that slot moved to the front when
	/// addItemFromSlot is set. For levels 1, 3, 2 the order is 3, 2, 1; List.Sort is not stable, so
	/// items of equal level may appear in any order.
	/// </summary>
	public List<EquipmentFullInfo> GetFreeEquipment(string mechId, int slotIndex, int allowedFlags,
	                                                bool addItemFromSlot = true, bool ignoreShopItems = false)
	{
		List<EquipmentFullInfo> equipment = new List<EquipmentFullInfo>();
		EquipmentFullInfo slotEquipmentInfo = null;
		foreach (Equipment ei in _serverEquipment)
		{
			bool isMechItem = ei.mechId == mechId && ei.slotNumber == slotIndex;
			if (ei.slotNumber < 0 || isMechItem)
			{
				EquipmentFullInfo efi = GetEquipmentFullInfo(ei);
				if (efi.IsEquipable(allowedFlags))
				{
					if (isMechItem)
					{
						slotEquipmentInfo = efi;
					}
					else
					{
						equipment.Add(efi);
					}
				}
			}
		}
		equipment.Sort((a, b) => a.Level < b.Level ? 1 : a.Level == b.Level ? 0 : -1);
		if (addItemFromSlot && slotEquipmentInfo != null)
		{
			equipment.Insert(0, slotEquipmentInfo);
		}
		return equipment;
	}

	public static void SetServerEquipmentTypes(List<EquipmentFullTypeMessage> serverEquipmentTypes)
	{
		_serverEquipmentTypes = serverEquipmentTypes;
	}

	public static List<EquipmentFullTypeMessage> GetServerEquipmentTypes()
	{
		return _serverEquipmentTypes;
	}

	public void LoadEquipment(Action onSuccess, Action<PlayerRequestFailInfo> onFail)
	{
		// On success the loaded collection replaces the cache and is also written into
		// Player.serverPlayerData, so both refer to the same list.
		RestApiClient.EquipmentResource.GetAll((Collection<Equipment> eq) =>
			{
				_serverEquipment = eq;
				if (Player.serverPlayerData != null)
				{
					Player.serverPlayerData.equipment = eq;
				}
				onSuccess.SafeInvoke();
			},
			(int errCode, ResponseError re, ErrorMessage emsg) =>
			{
				onFail.SafeInvoke(RestClientUtils.GetFailInfo(errCode, re, emsg));
			});
	}

	/// <summary>
	/// Matches any level or rank of the class; false while the catalogue is unset.
	/// </summary>
	public bool IsItemClassKnownToServer(string classId)
	{
		if (_serverEquipmentTypes != null)
		{
			return _serverEquipmentTypes.Find(et => et.id == classId) != null;
		}
		return false;
	}

	/// <summary>
	/// Mirrors a server equip locally: whatever sits in the slot is freed first (slot -1, empty
	/// mech id), then the new item takes the slot. Setting the new item's own fields also takes it
	/// out of any slot it held before. With a null or unknown id, the slot is only freed.
	/// </summary>
	private void UpdateEquippedItem(string mechId, int slot, string newEquipmentId)
	{
		Equipment currentItem = GetServerEquipmentInSlot(mechId, slot);
		if (currentItem != null)
		{
			currentItem.slotNumber = -1;
			currentItem.mechId = string.Empty;
		}
		Equipment newItem = GetServerEquipment(newEquipmentId);
		if (newItem != null)
		{
			newItem.slotNumber = slot;
			newItem.mechId = mechId;
		}
	}

	public void EquipItem(string mechId, EquipmentFullInfo item, int slotIdx, Action onSuccess, ErrorCallback onFail)
	{
		// A null item returns at once and neither callback runs.
		if (item == null)
		{
			return;
		}
		EquipItem(mechId, item.Id, slotIdx, onSuccess, onFail);
	}

	/// <summary>
	/// The cache is changed only inside the success callback, after the server has accepted the
	/// equip.
	/// </summary>
	private void EquipItem(string mechId, string equipmentId, int slot, Action onSuccess, ErrorCallback onFail)
	{
		RestApiClient.EquipmentResource.Equip(equipmentId, mechId, slot,
		                        () =>
		                        {
			                        UpdateEquippedItem(mechId, slot, equipmentId);
			                        onSuccess.SafeInvoke();
		                        },
		                        (int errCode, ResponseError rerr, ErrorMessage emsg) =>
		                        {
			                        onFail.SafeInvoke(errCode, rerr, emsg);
		                        });
	}

	/// <summary>
	/// Buys in two steps: Add returns only the new item's id, and Get then fetches the full record.
	/// The record is appended to the cache, placed in serverSlotNumber (freeing whatever was
	/// there), and reported to onSuccess and then to equipmentBoughtEvent. A failure in either step
	/// goes to onFail.
	/// </summary>
	public void AddNewItem(string mechId, string itemClassId, int serverSlotNumber, string source,
	                       Action<EquipmentFullInfo> onSuccess, Action<PlayerRequestFailInfo> onFail)
	{
		_addReqHolder = RestApiClient.EquipmentResource.Add(itemClassId, mechId, serverSlotNumber, source,
		                                      (string eqId) =>
		                                      {
			                                      _addReqHolder.SafeRelease();
			                                      _getReqHolder = RestApiClient.EquipmentResource.Get(eqId, (Equipment newE) =>
				                                      {
																							_getReqHolder = null;
					                                      // Appended before UpdateEquippedItem so that its id
					                                      // lookup can find the new record.
					                                      _serverEquipment.Add(newE);
					                                      UpdateEquippedItem(mechId, serverSlotNumber, newE.id);
					                                      EquipmentFullInfo updatedItem = GetEquipmentFullInfo(newE);
					                                      onSuccess.SafeInvoke(updatedItem);
					                                      equipmentBoughtEvent.SafeInvoke(updatedItem);
				                                      },
				                                      (int errCode, ResponseError rerr, ErrorMessage emsg) =>
				                                      {
				                                      	_getReqHolder = null;
				                                      	onFail.SafeInvoke(RestClientUtils.GetFailInfo(errCode, rerr,
				                                                                                      emsg));
				                                      });
		                                      },
		                                      (int errCode, ResponseError rerr, ErrorMessage emsg) =>
		                                      {
		                                      	_addReqHolder.SafeRelease();
		                                      	onFail.SafeInvoke(RestClientUtils.GetFailInfo(errCode, rerr, emsg));
		                                      });
	}

	/// <summary>
	/// Refreshes one owned item from the server: the cached record is replaced (or added) and the
	/// caller gets the item's new full info.
	/// </summary>
	public void UpdateItemInfo(string equipmentId, Action<EquipmentFullInfo> onSuccess, ErrorCallback onFail = null)
	{
		RestApiClient.EquipmentResource.Get(equipmentId, (Equipment updated) =>
			{
				// An existing record is replaced in its position, so list order stays the same; an
				// unknown id is appended.
				int index = _serverEquipment.FindIndex(e => e.id == updated.id);
				if (index >= 0)
					_serverEquipment[index] = updated;
				else
					_serverEquipment.Add(updated);
				onSuccess.SafeInvoke(GetEquipmentFullInfo(updated));
			},
			(int errCode, ResponseError rerr, ErrorMessage emsg) =>
			{
				onFail.SafeInvoke(errCode, rerr, emsg);
			});
	}

	public void UnequipItem(string mechId, int slot, Action onSuccess, Action<PlayerRequestFailInfo> onFail)
	{
		// With an empty slot, no request is sent and onSuccess runs at once.
		EquipmentFullInfo eq = GetEquipmentInSlot(mechId, slot);
		if (eq != null)
		{
			RestApiClient.EquipmentResource.UnEquip(eq.Id, () =>
				{
					UpdateEquippedItem(mechId, slot, null);
					onSuccess.SafeInvoke();
				},
			                          (int errCode, ResponseError rerr, ErrorMessage emsg) =>
			                          {
			                          	onFail.SafeInvoke(RestClientUtils.GetFailInfo(errCode, rerr, emsg));
			                          });
		}
		else
		{
			onSuccess.SafeInvoke();
		}
	}
}
