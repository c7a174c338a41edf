/*
 * Displays one battle reward currency with an icon, a value label and an optional boost marking.
 * While the reward is boostable, it replays a glare effect periodically and forwards clicks
 * through OnCurrencyClick.
 */
using GameUI;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Chest.Widgets
{
    public class BattleRewardCurrencyWidget : Widget
    {
        public Signal OnCurrencyClick = new Signal();

        /// <summary>
        /// Set in the inspector; the CanBeBoosted setter also refreshes the glare and boost mark.
        /// </summary>
        [SerializeField] private bool _canBeBoosted;
        private float _nextGlareTime;
        [SerializeField] private float _glareFrequencySeconds = 5.0f;

        public Text CurrencyValue {
            get { return _.GetComponent<Text>("#value"); }
        }

        private SimpleIconSwitcher Icon {
            get { return _.GetComponent<SimpleIconSwitcher>("#rewardIcon"); }
        }

        private ShininessEffectPlayer Glare {
            get { return _.GetComponent<ShininessEffectPlayer>("#glare"); }
        }

        private GameObject BoostMark {
            get { return _.GetGameObject("#boostMark"); }
        }

        private GameObject BuffIcon {
            get { return _.GetGameObject("#buffIcon"); }
        }

        public bool CanBeBoosted {
            get { return _canBeBoosted; }
            set { _canBeBoosted = value; SetActiveBoostSigns(); }
        }

        /// <summary>
        /// Applies the serialized flag on start, so the boost signs match it before any code
        /// changes it.
        /// </summary>
        private void Awake()
        {
            SetActiveBoostSigns();
        }

        private void SetActiveBoostSigns()
        {
            SetRoot();
            Glare.gameObject.SetActive(_canBeBoosted);
            BoostMark.gameObject.SetActive(_canBeBoosted);
        }

        private void Update() {
            if (_canBeBoosted) {
                // Unscaled real time keeps the glare interval independent of the game's time
                // scale. Since _nextGlareTime starts at 0, the first glare plays on the first
                // boostable frame and, with the default 5 s, repeats every 5 s after that.
                float now = Time.realtimeSinceStartup;
                if (now > _nextGlareTime) {
                    _nextGlareTime = now + _glareFrequencySeconds;
                    Glare.PlayEffect();
                }
            }
        }

        public void SetupIcon(string icon)
        {
            SetRoot();
            Icon.SetImage(icon);
        }

        public void SetBuff(bool value)
        {
            BuffIcon.TrySetActive(value);
        }

        public void OnClick()
        {
            // Clicks do nothing unless the reward can be boosted.
            if (_canBeBoosted) {
                OnCurrencyClick.Dispatch();
            }
        }
    }
}
