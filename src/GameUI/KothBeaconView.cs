/*
 * Draws a king-of-the-hill beacon as two ranged images, one for capture progress and one for pool
 * capacity, and tints them by side with colors from the battle UI config. Each setter returns
 * early if its image is not assigned.
 */
using Game.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class KothBeaconView : MonoBehaviour
    {
        [SerializeField]
        private BattleUIConfig _config;

        [SerializeField]
        private ImageFloatValueRange _capturingProgress;

        [SerializeField]
        private ImageFloatValueRange _beaconCapacity;

        public enum BeaconState
        {
            Ally,
            Enemy,
            Neutral
        }

        public void ZoneStateChanged(BeaconState state)
        {
            if(_beaconCapacity == null)
            {
                return;
            }

            switch(state)
            {
                case BeaconState.Ally:
                    _beaconCapacity.color = _config.FriendColor;
                    break;

                case BeaconState.Enemy:
                    _beaconCapacity.color = _config.EnemyColor;
                    break;

                case BeaconState.Neutral:
                    // The neutral state uses the config's player color; there is no separate
                    // neutral color.
                    _beaconCapacity.color = _config.PlayerColor;
                    break;
            }
            
        }

        public void CaptureValueChanged(float value, BeaconState state)
        {
            if(_capturingProgress == null)
            {
                return;
            }

            // Capture values can be signed, but only the magnitude is drawn, so -0.4 and 0.4 fill
            // the bar equally and the side shows only through the color.
            _capturingProgress.floatValue = Mathf.Abs(value);

            switch (state)
            {
                case BeaconState.Ally:
                    _capturingProgress.color = _config.FriendColor;
                    break;

                case BeaconState.Enemy:
                    _capturingProgress.color = _config.EnemyColor;
                    break;

                case BeaconState.Neutral:
                    _capturingProgress.color = _config.PlayerColor;
                    break;
            }

            if(_beaconCapacity == null)
            {
                return;
            }

            // Once capture progress is back within epsilon of zero, the capacity image is also
            // reset to the neutral player color.
            if (Mathf.Abs(value) <= Mathf.Epsilon)
            {
                _beaconCapacity.color = _config.PlayerColor;
            }
        }

        public void CapacityValueChanged(float value)
        {
            if (_beaconCapacity == null)
            {
                return;
            }

            _beaconCapacity.floatValue = Mathf.Abs(value);
        }
    }
}
