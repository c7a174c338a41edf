/*
 * Gives full mech info, a network mech message, a preset mech, or raw id, skin, level and rank
 * values one shared ISimpleMechData interface. The constructor picks an inner adapter, and every
 * property and GetInstance passes through to it. On top of that, the wrapper builds an identity
 * key from id, skin and equipment slots and hashes it through MechHashUtils. Both the key and the
 * hash are null for empty data.
 */
using System.Collections.Generic;
using BattleMechs.Client.Game;
using BattleMechs.Client.Message;
using Game.Actor;

namespace Game.Core
{
    public class MechDataWrapper : ISimpleMechData
    {
        private readonly ISimpleMechData _data;

        public MechDataWrapper(MechFullInfo fullInfo)
        {
            _data = new MechFullInfoWrapper(fullInfo);
        }

        public MechDataWrapper(MechMessage message)
        {
            _data = new MechMessageWrapper(message);
        }

        public MechDataWrapper(PresetMech presetMech)
        {
            _data = new PresetMechWrapper(presetMech);
        }

        /// <summary>
        /// Packs the raw values into a MechFullInfo so they go through the same adapter as
        /// full-info data.
        /// </summary>
        public MechDataWrapper(string id, string skinId, int level, int rank)
        {
            _data = new MechFullInfoWrapper(new MechFullInfo(id, level, rank, skinId));
        }

        MechDataWrapper(ISimpleMechData data)
        {
            _data = data;
        }

        /// <summary>
        /// Shared instance around EmptyMechData, so IsEmpty is true and both GetDataKey and GetHash
        /// return null.
        /// </summary>
        public static MechDataWrapper Empty = new MechDataWrapper(new EmptyMechData());

        public bool IsEmpty
        {
            get { return _data.IsEmpty; }
        }
        
        public string Id
        {
            get { return _data.Id; }
        }

        public string SkinId
        {
            get { return _data.SkinId; }
        }

        public int DisplayLevel
        {
            get { return _data.DisplayLevel; }
        }

        public int Level
        {
            get { return _data.Level; }
        }

        public int Rank
        {
            get { return _data.Rank; }
        }

        public string Name
        {
            get { return _data.Name; }
        }

        public List<SlotsKeyValuePair> Equipment
        {
            get { return _data.Equipment; }
        }

        public IActor GetInstance()
        {
            return _data.GetInstance();
        }

        public string GetDataKey()
        {
            if (_data.IsEmpty)
            {
                return null;
            }
            
            // Concatenates id, skin id and MechHashUtils' text form of the equipment slots in that
            // order, with no separator between them.
            return string.Format("{0}{1}{2}", _data.Id, _data.SkinId, MechHashUtils.GetSlotsAsString(_data.Equipment));
        }

        public string GetHash()
        {
            if (_data.IsEmpty)
            {
                return null;
            }
            // Hashes the key from GetDataKey; the IsEmpty check above keeps a null key from
            // reaching MechHashUtils.GetHash.
            return MechHashUtils.GetHash(GetDataKey());
        }
    }
}
