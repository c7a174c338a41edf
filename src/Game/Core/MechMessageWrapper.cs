/*
 * Adapts a received mech message to the ISimpleMechData shape. When no message was given, Id,
 * SkinId, Level, Rank and Equipment fall back to null, 0 or an empty list. Name and DisplayLevel
 * are looked up on first read and cached. The lookup uses the server balance service when it is
 * enabled, otherwise a full mech record built by the player's garage. GetInstance passes the
 * message to the mech factory to spawn an actor.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.balance;
using Game.Actor;

namespace Game.Core
{
    public class MechMessageWrapper : ISimpleMechData
    {
        private string _name;
        private readonly MechMessage _info;
        /// <summary>
        /// -1 means the display level has not been looked up yet, so a looked-up value of -1 would
        /// be fetched again on every read.
        /// </summary>
        private int _displayLevel = -1;

        public MechMessageWrapper(MechMessage info)
        {
            _info = info;
        }

        #region Implementation of ISimpleMechData

        public bool IsEmpty { get { return _info == null; } }

        public string Id { get { return _info != null ? _info.itemId : null; } }

        public string Name
        {
            get
            {
                // An empty name counts as not yet looked up, so a balance miss stores an empty
                // string and the lookup runs again on the next read.
                if (string.IsNullOrEmpty(_name))
                {
                    if (ApplicationContext.ServerBalanceService.IsServiceEnabled)
                    {
                        var mechBalance = ApplicationContext.ServerBalanceService.GetMechData(Id, Level, Rank);
                        _name = mechBalance != null ? mechBalance.Name : string.Empty;
                    }
                    else
                    {
                        // Unlike the balance branch, a null result leaves _name null, so Name
                        // returns null here rather than an empty string.
                        var mech = Player.garage.CreateMechFullInfo(_info);
                        if (mech != null)
                        {
                            _name = mech.Name;
                        }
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
                        // With no balance entry the raw level is cached instead, so a level-7 mech
                        // shows 7.
                        _displayLevel = mechBalance != null ? mechBalance.DisplayLevel : Level;
                    }
                    else
                    {
                        MechFullInfo mech = Player.garage.CreateMechFullInfo(_info);
                        _displayLevel = mech != null ? mech.DisplayLevel : Level;
                    }
                }
                return _displayLevel;
            }
        }

        public string SkinId { get { return _info != null ? _info.skin : null; } }

        public int Level { get { return _info != null ? _info.level : 0; } }

        public int Rank { get { return _info != null ? _info.rank : 0; } }

        public List<SlotsKeyValuePair> Equipment
        {
            // The message's own slot list object is returned, so changes made by the caller show
            // up in the message; a null message gets a fresh empty list on each read.
            get { return _info != null ? _info.slots : new List<SlotsKeyValuePair>(); }
        }

        public IActor GetInstance()
        {
            return MechFactory.SpawnMech(_info);
        }

        #endregion
    }
}
