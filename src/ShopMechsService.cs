/*
 * Keeps a static list of server mech types, identified by id, level and rank, and builds
 * MechFullInfo values from it. These serve the shop, level-up unlock lists and top-level lookups.
 * The list is set through SetServerMechTypes and shared by all callers.
 */
using BattleMechs.Client.Message;
using System;
using System.Collections.Generic;

public class ShopMechsService
{
    /// <summary>
    /// Null until SetServerMechTypes runs; the list-building methods return empty lists while it is
    /// null, but GetMechFullTypeMessage and GetTopMech need it set.
    /// </summary>
    private static List<MechFullTypeMessage> _serverMechTypes;

    public static List<MechFullTypeMessage> GetServerMechTypes()
    {
        // Returns the stored list itself, so callers share the same instance.
        return _serverMechTypes;
    }

    public static MechFullTypeMessage GetMechFullTypeMessage(string typeId, int level, int rank)
    {
        // Needs an exact match on id, level and rank; otherwise the result is null.
        return _serverMechTypes.Find
        (
            mt => mt.id == typeId && mt.level == level && mt.rank == rank
        );
    }

    public static void SetServerMechTypes(List<MechFullTypeMessage> serverMechTypes)
    {
        _serverMechTypes = serverMechTypes;
    }

    /// <summary>
    /// Get base mech of the specified type and rank.
    /// </summary>
    public static MechFullInfo GetStartMech(String id, Int32 rank, String skindId)
    {
        // Built directly at level 1 without consulting the server list, so the type is not checked
        // to exist.
        var mechFullTypeMessage = new MechFullInfo(id, 1, rank, skindId);

        return mechFullTypeMessage;
    }

    /// <summary>
    /// Get top level MechFullInfo of the specified type and rank from the server list of types
    /// </summary>
    public static MechFullInfo GetTopMech(String id, Int32 rank, String skindId)
    {
        var topLevel = 0;
        MechFullTypeMessage mechFullTypeMessage = null;
        foreach (var mechType in _serverMechTypes)
        {
            // topLevel starts at 0, so only positive levels qualify, and the strict comparison
            // keeps the first entry among equal levels; for example, levels 1, 3, 3 select the
            // first level-3 entry.
            if (mechType.id == id && mechType.rank == rank && mechType.level > topLevel)
            {
                mechFullTypeMessage = mechType;
                topLevel = mechType.level;
            }
        }

        // Null when no type matches id and rank; the level and rank come from the chosen server
        // entry.
        return mechFullTypeMessage == null ? null : new MechFullInfo(mechFullTypeMessage.id, mechFullTypeMessage.level, mechFullTypeMessage.rank, skindId);
    }

    /// <summary>
    /// Get list of level 1 mechs available in the shop
    /// </summary>
    public static List<MechFullInfo> GetShopMechs()
    {
        var shopMechs = new List<MechFullInfo>();

        if (_serverMechTypes != null)
        {
            foreach (var mechType in _serverMechTypes)
            {
                // Only in-shop level 1, rank 1 types whose built item passes IsValid are listed.
                if (mechType.inShop && mechType.level == 1 && mechType.rank == 1)
                {
                    var item = new MechFullInfo(mechType.id, mechType.level, mechType.rank, mechType.skin);

                    if (item.IsValid)
                    {
                        shopMechs.Add(item);
                    }
                }
            }
        }

        return shopMechs;
    }

    /// <summary>
    /// Get list of base mechs unlocked for the specified new player level    
    /// </summary>
    public static List<MechFullInfo> GetUnlockedMechs(Int32 newLevel)
    {
        var shopMechs = new List<MechFullInfo>();

        if (_serverMechTypes != null)
        {
            foreach (var mechType in _serverMechTypes)
            {
                // Matches only mechs whose minPlayerLevel equals newLevel exactly, so reaching a
                // level lists just the mechs unlocked at that level.
                if (mechType.inShop && mechType.level == 1 && mechType.minPlayerLevel == newLevel)
                {
                    // The item is always built at rank 1, whatever rank the server entry has.
                    var item = new MechFullInfo(mechType.id, 1, 1, mechType.skin);

                    if (item.IsValid)
                    {
                        shopMechs.Add(item);
                    }
                }
            }
        }

        return shopMechs;
    }

    /// <summary>
    /// List of mech upgrades unlocked after reaching the new player level.
    /// </summary>
    public static List<MechFullInfo> GetUnlockedMechUpgrades(Int32 newLevel)
    {
        var shopMechs = new List<MechFullInfo>();

        var lastMechTypeId = string.Empty;

        if (_serverMechTypes != null)
        {
            foreach (var mechType in _serverMechTypes)
            {
                // Only the last added id is remembered, so repeats are skipped only when adjacent
                // among matches; for example, matching entries A2, A3 give just A2, but A2, B2, A3
                // give both A entries.
                if (mechType.inShop && mechType.level > 1 && mechType.id != lastMechTypeId && mechType.minPlayerLevel == newLevel)
                {
                    lastMechTypeId = mechType.id;

                    var item = new MechFullInfo(mechType.id, mechType.level, mechType.rank, mechType.skin);

                    if (item.IsValid)
                    {
                        shopMechs.Add(item);
                    }
                }
            }
        }

        return shopMechs;
    }
}
