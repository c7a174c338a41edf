/*
 * Gives mech and equipment balance records the same composite id, built by FullClassId from their
 * type id, level and rank.
 */
using BattleMechs.Client.Message.balance;
using Game.Resource;

public static class BalanceExtensions {
    public static string ComplexId(this MechBalance balance) {
        return AbstractFullInfo.FullClassId(balance.TypeId, balance.Level, balance.Rank);
    }

    public static string ComplexId(this EquipBalance balance) {
        return AbstractFullInfo.FullClassId(balance.TypeId, balance.Level, balance.Rank);
    }
}
