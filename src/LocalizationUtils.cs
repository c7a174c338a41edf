/// <summary>
/// Builds a mech or equipment info object for an id, choosing by GarageUtils.IsMech with both
/// numeric arguments set to 1, and either reads its name or returns it for an info dialog. A shard
/// is resolved to its first entity class id, and an unknown shard gives null.
/// </summary>
public static class LocalizationUtils
{
    public static string GetLocalizedName(string entityClassId)
    {
        var isMech = GarageUtils.IsMech(entityClassId);
        var serItemInfo = isMech
            ? new MechFullInfo(entityClassId, 1, 1, string.Empty) as IHaveCommonInfo
            : new EquipmentFullInfo(entityClassId, 1, 1) as IHaveCommonInfo;

        return serItemInfo.Name;
    }

    public static IHaveCommonInfo GetInfoDialogData(string itemId)
    {
        var isMech = GarageUtils.IsMech(itemId);
        return isMech
            ? new MechFullInfo(itemId, 1, 1, string.Empty) as IHaveCommonInfo
            : new EquipmentFullInfo(itemId, 1, 1) as IHaveCommonInfo;
    }

    public static IHaveCommonInfo GetShardInfoDialogData(string shardId)
    {
        var shard = Game.Core.PlayerContext.ShardsService.GetShardInfo(shardId);
        return shard == null ? null : GetInfoDialogData(shard.FirstEntityClassId);
    }
}
