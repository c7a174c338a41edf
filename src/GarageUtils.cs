/*
 * Looks up server mech and equipment definitions by class id.
 */
using System.Linq;
using BattleMechs.Client.Message;

public static class GarageUtils {
    
    /// <summary>
    /// Mechs are checked first, using their level-1 entry. Otherwise the equipment definition's
    /// requirement is used, and an unknown id yields 0.
    /// </summary>
    public static int GetMinRequiredLevel(string entityClassId)
    {   
        var mech = ShopMechsService.GetServerMechTypes().FirstOrDefault(x => x.id == entityClassId && x.level == 1);
        if(mech != null)
            return mech.minPlayerLevel;
        var equip = EquipmentAdapter.GetServerEquipmentByClassId(entityClassId);
        return equip != null?equip.minPlayerLevel:0;
    }

    /// <summary>
    /// Matches a mech id at any level, unlike GetMinRequiredLevel, which needs the level-1 entry.
    /// </summary>
    public static bool IsMech(string entityClassId)
    {
        var mechs = ShopMechsService.GetServerMechTypes();
        for (var i = 0; i < mechs.Count; i++)
        {
            var mech = mechs[i];
            if (mech.id == entityClassId)
                return true;
        }
        return false;
    }
}
