/*
 * Tuning asset for a dice animation that holds spin and edge-show times, spin-speed and hop-height
 * curves with their multipliers, and a shadow scale multiplier, each exposed through a getter-only
 * property.
 */
using UnityEngine;
namespace MVCS.View.Gacha.Lottery.Widgets
{
    public class DiceAnimationProperties : ScriptableObject
    {
        [SerializeField]
        private float _minSpinTime;

        [SerializeField]
        private float _showEdgeTime;
        
        [SerializeField]
        private AnimationCurve _spinSpeed;
        
        [SerializeField]
        private float _speadMultiplier;
        
        [SerializeField]
        private AnimationCurve _hopHeight;
        
        [SerializeField]
        private float _hopMultiplier;
        
        [SerializeField]
        private float _shadowScaleMultiplier;

        public float MinSpinTime
        {
            get { return _minSpinTime; }
        }

        public float ShowEdgeTime
        {
            get { return _showEdgeTime; }
        }

        /// <summary>
        /// AnimationCurve is a reference type, so this returns the asset's own curve, and edits
        /// made through it change the shared asset.
        /// </summary>
        public AnimationCurve SpinSpeed
        {
            get { return _spinSpeed; }
        }

        public float SpeadMultiplier
        {
            get { return _speadMultiplier; }
        }

        public AnimationCurve HopHeight
        {
            // Also the asset's own curve instance, so changes through HopHeight affect every user
            // of this asset.
            get { return _hopHeight; }
        }

        public float HopMultiplier
        {
            get { return _hopMultiplier; }
        }

        public float ShadowScaleMultiplier
        {
            get { return _shadowScaleMultiplier; }
        }
    }

}
