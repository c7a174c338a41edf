/*
 * Rotates tooltips on the matchmaking screen. UpdateValidTooltips filters the TooltipsStorage
 * asset by this controller's matchmaking type flags, the game modes currently available and squad
 * unlocking. A coroutine then shows a starting tooltip and swaps in a different random one through
 * TooltipView every _updateTime seconds. The start, update, stop and force methods share one
 * coroutine handle, so at most one rotation runs at a time.
 */
using UnityEngine;

namespace Game.UI.MatchMaking.Tooltip
{
    public class TooltipController : MonoBehaviour
    {
        [SerializeField]
        private TooltipView _view;

        [SerializeField]
        private TooltipMatchMakingType _type;

        [SerializeField]
        private TooltipsStorage _tooltips;

        private Coroutine _tooltipCoroutine;

        Tooltip[] _validTooltips = new Tooltip[0];
        /// <summary>
        /// Stays -1 until a tooltip has been shown, and at that value the coroutine's first pass
        /// calls SelectStartingTooltip. Nothing here sets it back to -1.
        /// </summary>
        int _currentTooltipIndex = -1;

        [SerializeField]
        private float _updateTime = 15f; //how often update tooltip - in seconds

        /// <summary>
        /// Restarts rotation even when nothing qualifies; the coroutine then shows nothing, because
        /// RandomUpdateTooltip returns on an empty list.
        /// </summary>
        public void UpdateTooltips()
        {
            UpdateValidTooltips();
            StopTooltips();
            _tooltipCoroutine = StartCoroutine(TooltipRandomizer());
        }

        /// <summary>
        /// Filters only when the cached list is empty, so later mode changes need UpdateTooltips.
        /// When nothing is valid it hides the view instead of starting.
        /// </summary>
        public void StartTooltips()
        {
            if (_validTooltips.Length <= 0)
            {
                UpdateValidTooltips();
            }

            if (_tooltipCoroutine != null)
            {
                return;
            }

            if (_validTooltips.Length == 0)
            {
                Debug.LogWarning("[TOOLTIPS] No valid tooltips.");
                _view.UpdateTooltip(null);
                return;
            }

            _tooltipCoroutine = StartCoroutine(TooltipRandomizer());
        }

        public void StopTooltips()
        {
            if (_tooltipCoroutine == null)
            {
                return;
            }

            StopCoroutine(_tooltipCoroutine);
            _tooltipCoroutine = null;
        }

        /// <summary>
        /// Shows the first valid tooltip that is still owed views, meaning its PlayerPrefs count
        /// stored under its tag is below MustShowCount. The count is incremented and saved: with
        /// MustShowCount 3 and 2 stored, the tooltip is shown and 3 is stored, after which it is
        /// skipped. If no tooltip is owed, a random one is shown.
        /// </summary>
        void SelectStartingTooltip()
        {
            for (int i = 0; i < _validTooltips.Length; i++)
            {
                if (_validTooltips[i].MustShowCount <= 0)
                {
                    continue;
                }

                var tip = _validTooltips[i];

                int showedCount = PlayerPrefs.GetInt(tip.tag, 0);

                if (showedCount >= tip.MustShowCount)
                {
                    continue;
                }

                _view.UpdateTooltip(tip);
                _currentTooltipIndex = i;

                showedCount++;
                Debug.LogFormat("[TOOLTIPS] SelectStartingTooltip select tag={0}, count={1}/{2}", tip.tag, showedCount, tip.MustShowCount);
                PlayerPrefs.SetInt(tip.tag, showedCount);
                PlayerPrefs.Save();
                return;
            }
            Debug.LogFormat("[TOOLTIPS] SelectStartingTooltip select random");
            RandomUpdateTooltip();
        }

        void UpdateValidTooltips()
        {
            if (_tooltips == null)
            {
                return;
            }
            int modesMask = GetGameModesMask();
            bool isSquadUnlocked = Player.serverCustomParamsData.platoonAvailableSince <= Player.level;

            // Matches are compacted in place into a buffer sized for the whole storage; afterwards
            // the tail is cleared and the array is trimmed to validCount.
            System.Array.Resize(ref _validTooltips, _tooltips.TooltipsLength);

            int validCount = 0;
            for (int i = 0; i < _tooltips.TooltipsLength; i++)
            {
                var reference = _tooltips[i];

                if (reference.matchMakingType == 0 || (reference.matchMakingType & _type) == 0)
                {
                    continue;
                }

                // Mode 0 means any mode; any other reference.mode is tested as raw bits against
                // the 1 << mode mask built by GetGameModesMask.
                if (reference.mode != 0 && (modesMask & (int)reference.mode) == 0)
                {
                    continue;
                }

                if ((reference.requirements & TooltipCustomRequirements.SquadsAvailable) != 0 && !isSquadUnlocked)
                {
                    continue;
                }

                _validTooltips[validCount++] = reference;
            }

            for (int i = validCount; i < _validTooltips.Length; i++)
            {
                _validTooltips[i] = null;
            }

            System.Array.Resize(ref _validTooltips, validCount);
        }

        System.Collections.IEnumerator TooltipRandomizer()
        {
            yield return null;

            if (_currentTooltipIndex == -1)
            {
                SelectStartingTooltip();
            }

            while (true)
            {
                yield return new WaitForSeconds(_updateTime);

                RandomUpdateTooltip();
            }
        }

        void RandomUpdateTooltip()
        {
            if (_validTooltips.Length == 0)
            {
                return;
            }

            var new_index = Random.Range(0, _validTooltips.Length);

            // Avoids repeating the current tooltip by moving a repeated roll to the next index,
            // wrapping around. For example, with 3 tooltips, current 2 and roll 2, index 0 is
            // shown; with a single tooltip it stays 0.
            _currentTooltipIndex = new_index != _currentTooltipIndex ? new_index : (new_index + 1) % _validTooltips.Length;

            _view.UpdateTooltip(_validTooltips[_currentTooltipIndex]);
        }

        /// <summary>
        /// Sets bit n for each available mode of value n. The modes come from the active squad's
        /// allowed modes when there is a squad, otherwise from the matchmaking controller. A null
        /// list gives 0, which rejects every tooltip with a non-zero mode.
        /// </summary>
        private int GetGameModesMask()
        {
            int gameModesMask = 0;
            System.Collections.Generic.List<BattleMechs.Client.Api.V1.Matchmaking2.GameMode> avaliableModes;
            if (SquadManager.HasActiveSquad)
            {
                avaliableModes = Core.PlayerContext.SquadManager.Squad.Squad.MatchingAllowedGameModes;
            }
            else
            {
                avaliableModes = Core.MenuContext.MatchmakingController.GameModes;
            }

            if (avaliableModes == null)
            {
                return gameModesMask;
            }

            for (int i = 0; i < avaliableModes.Count; i++)
            {
                gameModesMask |= 1 << (int)avaliableModes[i];
            }
            return gameModesMask;
        }

        private void OnDestroy()
        {
            _tooltips = null;
        }

        /// <summary>
        /// Stops rotation first so the forced tooltip isn't replaced; a later StartTooltips or
        /// UpdateTooltips resumes rotation.
        /// </summary>
        public void ForceTooltip(Tooltip tip)
        {
            StopTooltips();

            if (_view == null)
            {
                return;
            }

            _view.UpdateTooltip(tip);
        }
    }
}
