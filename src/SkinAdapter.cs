/*
 * Keeps the server's skin type list in a static field and returns the entries whose itemId equals
 * a given mech class id.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message;

public class SkinAdapter
{
    #region PRIVATE_PARAMS 

    static List<SkinTypeMessage> _serverSkinTypes = null;

    #endregion

    #region METHODS 

    public static List<SkinTypeMessage> GetSkins(string mechClassId)
    {
        // Builds a new list on each call; it stays empty until SetServerEquipmentTypes has run.
        List<SkinTypeMessage> ret  = new List<SkinTypeMessage>();
        if(_serverSkinTypes == null) return ret;

        for (int i = 0; i < _serverSkinTypes.Count; i++)
        {
            if (_serverSkinTypes[i].itemId.Equals(mechClassId))
                ret.Add(_serverSkinTypes[i]);
        }
        return ret;
    }
    public static void SetServerEquipmentTypes(List<SkinTypeMessage> serverSkinTypes)
    {
        _serverSkinTypes = serverSkinTypes;
    }

    #endregion

}
