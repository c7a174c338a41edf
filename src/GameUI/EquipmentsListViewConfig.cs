/*
 * Holds the inspector values EquipmentsListView uses: focus speed, the distance at which fade and
 * scale reach their limits, the target scale there, and the fade range.
 */
using UnityEngine;

namespace GameUI
{
    public class EquipmentsListViewConfig : ListViewConfig
    {
        [SerializeField] 
        private float _focusSpeed;
        
        [SerializeField] 
        private float _maxFadeDistance;
        
        /// <summary>
        /// Icon scale at relative distance 1; 1 means no size change.
        /// </summary>
        [SerializeField] 
        private float _scale;
        
        [SerializeField]
        [Range(0f, 1f)]
        private float _minFade;
        
        [SerializeField]
        [Range(0f, 1f)]
        private float _maxFade;

        public float FocusSpeed
        {
            get { return _focusSpeed; }
        }

        public float MaxFadeDistance
        {
            get { return _maxFadeDistance; }
        }

        public float Scale
        {
            get { return _scale; }
        }

        public float MinFade
        {
            get { return _minFade; }
        }

        public float MaxFade
        {
            get { return _maxFade; }
        }
    }
}
