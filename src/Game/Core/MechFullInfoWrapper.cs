/*
 * Adapts a MechFullInfo that may be null to ISimpleMechData. A null info counts as empty, and each
 * property then falls back to null, an empty string, zero or an empty list. Equipment picks the
 * default loadout for mechs flagged IsNew and the mounted loadout otherwise. GetInstance spawns an
 * actor from the info with that same equipment.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message;
using Game.Actor;

namespace Game.Core
{
    public class MechFullInfoWrapper: ISimpleMechData
    {
        private readonly MechFullInfo _info;

        public MechFullInfoWrapper(MechFullInfo info)
        {
            _info = info;
        }

        public bool IsEmpty
        {
            get { return _info == null; }
        }

        public string Id
        {
            get
            {
                if (_info != null)
                {
                    return _info.TypeId;
                }
                return null;
            }
        }

        /// <summary>
        /// Unlike Id and SkinId, which give null for missing info, Name falls back to an empty
        /// string.
        /// </summary>
        public string Name
        {
            get { return _info != null ? _info.Name : string.Empty; }
        }

        public string SkinId
        {
            get
            {
                if (_info != null)
                {
                    return _info.SkinId;
                }
                return null;
            }
        }

        public int Level
        {
            get
            {
                if (_info != null)
                {
                    return _info.Level;
                }
                return 0;
            }
        }

        public int DisplayLevel
        {
            get
            {
                if (_info != null)
                {
                    return _info.DisplayLevel;
                }
                return 0;
            }
        }

        public int Rank
        {
            get
            {
                if (_info != null)
                {
                    return _info.Rank;
                }
                return 0;
            }
        }

        public List<SlotsKeyValuePair> Equipment
        {
            get
            {
                if (_info != null)
                {
                    // A mech flagged as new reports its default loadout, since nothing mounted is
                    // read for it.
                    if (_info.IsNew)
                    {
                        return _info.DefaultEquipmentAsSlotsKeyValuePair;
                    }
                    return _info.MountedEquipmentAsSlotsKeyValuePair;
                }
                // A fresh list on each read when info is missing, so this property never returns
                // null.
                return new List<SlotsKeyValuePair>();
            }
        }

        public IActor GetInstance()
        {
            // Passes the info, null or not, to MechFactory together with the Equipment chosen
            // above.
            return MechFactory.SpawnMech(_info, Equipment);
        }
    }
}
