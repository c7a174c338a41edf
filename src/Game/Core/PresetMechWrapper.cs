/*
 * Adapts a preset mech definition to the ISimpleMechData shape. Id, skin, level and rank are read
 * straight from the preset, with null or 0 when there is no preset. Name and DisplayLevel are
 * looked up once and cached. The lookup uses the server balance service when it is enabled,
 * otherwise the garage's mech record for the same Id. Equipment is rebuilt on each read by sorting
 * the preset's equip entries by slot and turning each into a slot key with a typed item value.
 */
using System.Collections.Generic;
using BattleMechs.Client.Game;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.balance;
using Game.Actor;

namespace Game.Core
{
    public class PresetMechWrapper : ISimpleMechData
    {
        private string _name;
        private readonly PresetMech _info;
        private int _displayLevel = -1;

        public PresetMechWrapper(PresetMech info)
        {
            _info = info;
        }

        #region Implementation of ISimpleMechData

        public bool IsEmpty { get { return _info == null; } }

        public string Id { get { return _info != null ? _info.ItemId : null; } }

        public string Name
        {
            get
            {
                // Both branches store an empty string on a miss, and empty is treated as not
                // looked up, so a missing mech is looked up again on every read.
                if (string.IsNullOrEmpty(_name))
                {
                    if (ApplicationContext.ServerBalanceService.IsServiceEnabled)
                    {
                        var mechBalance = ApplicationContext.ServerBalanceService.GetMechData(Id, Level, Rank);
                        _name = mechBalance != null ? mechBalance.Name : string.Empty;
                    }
                    else
                    {
                        // This branch looks up by Id alone, so the preset's level and rank do not
                        // affect the name here.
                        var mech = Player.garage.GetMechInfoById(Id);
                        _name = mech != null ? mech.Name : string.Empty;
                    }
                }
                return _name;
            }
        }

        public int DisplayLevel
        {
            get
            {
                if (_displayLevel == -1)
                {
                    if (ApplicationContext.ServerBalanceService.IsServiceEnabled)
                    {
                        var mechBalance = ApplicationContext.ServerBalanceService.GetMechData(Id, Level, Rank);
                        // With no balance entry the preset's own level is cached, so a level-5
                        // preset shows 5.
                        _displayLevel = mechBalance != null? mechBalance.DisplayLevel : Level;
                    }
                    else
                    {
                        // When the garage has no record for this Id, the preset's own level is
                        // used as in the balance branch.
                        var mech = Player.garage.GetMechInfoById(Id);
                        _displayLevel = mech != null ? mech.DisplayLevel : Level;
                    }
                }

                return _displayLevel;
            }
        }

        public string SkinId { get { return _info != null ? _info.SkinId : null; } }

        public int Level { get { return _info != null ? _info.Level : 0; } }

        public int Rank { get { return _info != null ? _info.Rank : 0; } }

        public List<SlotsKeyValuePair> Equipment
        {
            get
            {
                var list = new List<SlotsKeyValuePair>();
                if (_info != null && _info.Equip != null)
                {
                    // The sort works in place on the preset's own list, so the new order stays on
                    // the PresetMech. For example, slots 3, 1, 2 come out as 1, 2, 3.
                    _info.Equip.Sort((a, b) => a.SlotNumber.CompareTo(b.SlotNumber));
                    foreach (PresetMechEquip keyValue in _info.Equip)
                    {
                        // The slot number becomes the key, and the entry's item id, level and rank
                        // form the value.
                        var pair = new SlotsKeyValuePair()
                        {
                            key = keyValue.SlotNumber,
                            value = new IdWithType
                            {
                                typeId = keyValue.ItemId,
                                level = keyValue.Level,
                                rank = keyValue.Rank
                            }
                        };
                        list.Add(pair);
                    }
                    return list;
                }
                // A missing preset or a null equip list gives an empty list, never null.
                return new List<SlotsKeyValuePair>();
            }
        }

        public IActor GetInstance()
        {
            return MechFactory.SpawnMech(_info);
        }

        #endregion
    }
}
