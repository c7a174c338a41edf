/*
 * Answers buff state questions by searching the Active and Stored lists of the menu context's
 * BuffShopService, so each call reflects those lists when it runs. Active buffs match on
 * Classifier and stored ones on Id.
 */
using System;
using BattleMechs.Client.Message.Buff;

public static class BuffInfoExtensions
{
    public static bool IsActive(this BuffInfo value)
    {
        return Game.Core.MenuContext.BuffShopService.Active.FindIndex(x => x.Classifier.Equals(value.Classifier)) >= 0;
    }

    public static bool IsStored(this BuffInfo value)
    {
        return GetStoredCount(value) > 0;
    }

    public static long GetStoredCount(this BuffInfo value)
    {
        StoredBuff storedBuff = Game.Core.MenuContext.BuffShopService.Stored.Find(x => x.id.Equals(value.Id));
        return storedBuff != null ? storedBuff.Amount : 0;
    }

    public static long GetElapsedTimeInSeconds(this BuffInfo value)
    {
        ActiveBuff activeBuff = Game.Core.MenuContext.BuffShopService.Active.Find(x => x.Classifier.Equals(value.Classifier));
        // Returns ActiveTill minus the current server time, divided by 1000 with truncation:
        // ActiveTill 90000 and now 30000 give 60. The value -1 means no active buff matched.
        return activeBuff != null ? ((activeBuff.ActiveTill - ServerTimeUtils.currentServerTime) / 1000) : -1;
    }

    public static string GetIconId(this BuffInfo value)
    {
        return string.Format("{0}_{1}", value.Type, value.Kind);
    }
}
