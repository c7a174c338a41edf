/*
 * Keeps, for one shard id, the entity class ids it targets and the count each one requires. Only
 * the first count added for a class id is kept; a repeat is logged as a warning and ignored.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Shards
{
    public class ShardEntityMapInfo
    {
        private readonly Dictionary<string, long> _targetEntities;

        public ShardEntityMapInfo(string shardId)
        {
            ShardId = shardId;
            _targetEntities = new Dictionary<string, long>();
        }

        public string ShardId { get; private set; }

        public void AddTargetEntity(string targetEntityClassId, long requiredCount)
        {
            if (!_targetEntities.ContainsKey(targetEntityClassId))
            {
                _targetEntities.Add(targetEntityClassId, requiredCount);    
            }
            else
            {
                Debug.LogWarning("Entity " + targetEntityClassId + " already exist in shards map");
            }
            
        }

        public List<string> Entities
        {
            // Builds a new list of the keys on every read, so changing it does not touch the
            // stored map.
            get { return _targetEntities.Keys.ToList(); }
        }

        public string FirstEntityClassId
        {
            // Gives the first key the dictionary enumerates, or an empty string when nothing was
            // added.
            get { return _targetEntities.Count > 0 ? _targetEntities.Keys.First() : string.Empty; }
        }

        public long GetRequiredCount(string entity)
        {
            // A class id that was never added yields 0.
            return _targetEntities.GetValueOrDefault(entity);
        }

        public override string ToString()
        {
            // Pairs are joined as key:value with no separator, e.g. a:3 and b:5 give a:3b:5.
            string items = _targetEntities.Aggregate(string.Empty, (current, entity) => current + (entity.Key + ":" + entity.Value));
            return "ShardId=" + ShardId + ";Entities=" + items;
        }
    }
}
