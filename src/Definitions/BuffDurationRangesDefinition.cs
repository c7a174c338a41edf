/*
 * Maps string ids to min/max durations stored in a Resources-loaded ScriptableObject. GetRangeById
 * does a linear search for the id. Create returns the loaded asset without caching it.
 */
using UnityEngine;
using Solvovel.App.Utils;
using System.Collections.Generic;




namespace Definitions
{
    public class BuffDurationRangesDefinition : ScriptableObject
    {
        [SerializeField]
        private List<RangeDefinition> _durations;



        public static BuffDurationRangesDefinition Create()
        {
            return Resources.Load<BuffDurationRangesDefinition>("Definitions/BuffDurationRangesDefinition");
        }


        public Range<long> GetRangeById(string id)
        {
            foreach (var rdef in _durations)
            {
                if (rdef.Id == id)
                {
                    return rdef.Range;
                }
            }
            // An unknown id yields a default-constructed Range rather than null.
            return new Range<long>();
        }
    }

    [System.Serializable]
    public class RangeDefinition
    {
        [SerializeField]
        private string _id;

        [SerializeField]
        private long _min;

        [SerializeField]
        private long _max;




        public string Id
        {
            get
            {
                return _id;
            }
        }

        public Range<long> Range
        {
            get
            {
                // Builds a new Range from the serialized values on each access; the code does not
                // check that min is at most max.
                return new Range<long>(_min, _max);
            }
        }
    }
}
