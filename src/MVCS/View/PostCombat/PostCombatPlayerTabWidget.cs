/*
 * Fills and animates the personal post-battle tab. FillPersonalStats reads the last match from
 * ApplicationContext.MatchStorage, writes the kill, damage, capture and league score text, and
 * computes normal and premium currency and XP totals plus two progress bar widths.
 * PlayNewAnimation then picks an Animation clip from premium state and from win or loss, and
 * resets the bars. The Start methods run coroutines that count the numbers up from zero and grow
 * the bars, and the Stop methods snap text and bars to the final values. Init must run before
 * FillPersonalStats, because it stores both sub-services; after that, each shown video ad re-fills
 * the stats and replays the clip.
 */
using System;
using System.Collections;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Battle;
using BattleMechs.Client.Message.Battle.Event;
using Game.Core;
using Game.Localization;
using Game.Logger;
using Game.Logs;
using Game.Match;
using Game.Utils;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.PostCombat
{
    /// <summary>
    /// Shows tab with personal stats, received rewards, 
    /// and results of the battle for player's team
    /// </summary>
    public class PostCombatPlayerTabWidget : Widget
    {
        #region Public events

        /// <summary>
        /// Raised from AnimationFinished just before both counter sets are snapped to their final
        /// values.
        /// </summary>
        public event Action animationFinishedEvent;

        #endregion

        #region ViewControls

        // Team points
        [SerializeField]
        private Text scoreText;
        [SerializeField]
        private Text _captureScoreText;
        [SerializeField]
        private Text killsText;
        [SerializeField]
        private Text damageText;
        [SerializeField]
        private Text capturedPointsText;
        [SerializeField]
        private Text repairText;
        [SerializeField]
        private GameObject _captureScorePanel;
        /// <summary>
        /// Bit mask of match types; FillPersonalStats shows _captureScorePanel when the last match
        /// type shares any bit with it.
        /// </summary>
        [SerializeField]
        [BitMask(typeof(MatchType))]
        private MatchType _matchesWithCaptureScore;
        [SerializeField]
        private GameObject _capturedPointsPanel;
        /// <summary>
        /// Same bit test as _matchesWithCaptureScore, here deciding whether _capturedPointsPanel is
        /// shown.
        /// </summary>
        [SerializeField]
        [BitMask(typeof(MatchType))]
        private MatchType _matchesWithCapturedPoints;

        [SerializeField]
        private Text hcNormalText;
        [SerializeField]
        private Text scNormalText;
        [SerializeField]
        private Text xpNormalText;
        [SerializeField]
        private Text _gachaTokenText;
        [SerializeField]
        private Text hcPremiumText;
        [SerializeField]
        private Text scPremiumText;
        [SerializeField]
        private Text xpPremiumText;
        [SerializeField]
        private Text _gachaTokenPremiumText;
        // Win count
        [SerializeField]
        private Text winCountTitleText;
        [SerializeField]
        private Text winCountText;
        // Panels
        [SerializeField]
        private GameObject emptyPanel;
        [SerializeField]
        private GameObject winCountPanel;

        [SerializeField]
        private CanvasGroup premiumButtonCanvasGroup;
        [SerializeField]
        private Text premiumButtonText;

        /// <summary>
        /// Used by ChangeCountersFontSize; for premium players the normal column gets this size and
        /// the premium column gets activeFontSize.
        /// </summary>
        [SerializeField]
        private int passiveFontSize;
        [SerializeField]
        private int activeFontSize;

        /// <summary>
        /// Grows to _premiumLength only for non-premium players. _lightProgress grows to
        /// _normalLength, and for premium players it then extends on to _premiumLength.
        /// </summary>
        [SerializeField]
        private RectTransform _darkProgress;
        [SerializeField]
        private RectTransform _lightProgress;

        [SerializeField]
        private GameObject _scorePanel;

        /// <summary>
        /// TimerExpired is subscribed to this timer only in the case where premium is close to
        /// expiry and the battle was won.
        /// </summary>
        [SerializeField]
        private TimerPostCombatLabel _rewardTimer;

        [SerializeField]
        private GameObject festivalNormalCurrencyIcon;

        [SerializeField]
        private GameObject festivalPremiumCurrencyIcon;
        #endregion

        #region PrivateFields

        /// <summary>
        /// Full bar width in sizeDelta.x units; a soft currency value equal to maxExperience fills
        /// the bar exactly.
        /// </summary>
        private const float _allLength = 709.7f;

        /// <summary>
        /// Bar widths set at the end of FillPersonalStats from _scNormal and _scPremium scaled
        /// against maxExperience.
        /// </summary>
        private float _normalLength;
        private float _premiumLength;

        private Animation _animation;
        /// <summary>
        /// Clip currently playing, or empty or null when none is. PlayNewAnimation compares against
        /// it to skip replaying the same clip, and OnEnable, OnDisable and SpeedUpAnimation act
        /// only while it is set.
        /// </summary>
        private string _playingClipName;

        private readonly SubLogger _logger = LoggersRepository.Get(typeof(PostCombatPlayerTabWidget));

        /// <summary>
        /// The totals are stored here so the counter coroutines and the Stop methods can reach them
        /// after FillPersonalStats has run.
        /// </summary>
        private int _scNormal = 0;
        private int _hcNormal = 0;
        private int _xpNormal = 0;
        private long _gachaRewardNormal = 0;

        private int _scPremium = 0;
        private int _hcPremium = 0;
        private int _xpPremium = 0;
        private long _gachaRewardPremium = 0;

        /// <summary>
        /// Count taken from the N_DAY_WIN reward. It is a 1-based index into nDayWinSoft, and
        /// WinBonusPopup receives it minus one.
        /// </summary>
        private int _winNumber = 0;

        private PostCombatRewardsSubService _rewardsSubService;
        private PostCombatVideoAdSubService _videoAdSubService;

        private const string PostCombatBuyPremiumTag = "hangar/postcombat/button_get_premium";
        private const string PostCombatProlongatePremiumTag = "hangar/postcombat/button_extend_premium";

        /// <summary>
        /// The {0} placeholder is filled with _winNumber; for example, 3 produces the key ending in
        /// "_3win".
        /// </summary>
        private const string PostCombatWinBonusTitleTag = "special/new_victory_bonus_{0}win";
        #endregion

        #region Init methods

        /// <summary>
        /// The video ad listener is tied to this widget's lifetime through DisposeWith.
        /// </summary>
        public void Init(PostCombatRewardsSubService rewardSubService, PostCombatVideoAdSubService videoAdSubService)
        {
            _rewardsSubService = rewardSubService;
            _videoAdSubService = videoAdSubService;

            _videoAdSubService.OnVideoAdShowed.MapListener(OnVideoAdShowed).DisposeWith(this);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Extra soft currency shown in the premium column over the normal one; for example, 150
        /// premium and 100 normal give 50. Only meaningful after FillPersonalStats.
        /// </summary>
        public int ScBonus
        {
            get { return _scPremium - _scNormal; }
        }

        public int XpBonus
        {
            get { return _xpPremium - _xpNormal; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns without touching the UI when there is no last match or it has no matchResult. It
        /// can run more than once, because OnVideoAdShowed calls it again.
        /// </summary>
        public void FillPersonalStats()
        {
            IMatchInfo match = ApplicationContext.MatchStorage.LastMatchInfo;

            if (match == null || match.matchResult == null)
            {
                return;
            }

            _captureScorePanel.TrySetActive((match.MatchType & _matchesWithCaptureScore) != 0);
            _capturedPointsPanel.TrySetActive((match.MatchType & _matchesWithCapturedPoints) != 0);

            ScoreLineMessage scoreLine = MatchUIUtils.PlayerScoreLine(match);

            if (scoreLine != null)
            {
                _captureScoreText.text = scoreLine.CaptureScores.ToString();
                capturedPointsText.text = scoreLine.capturedPoints.ToString();
                // Free-for-all matches show Frags in the kills field; all other match types show
                // kills.
                int kills = match.MatchType == MatchType.FreeForAll ? scoreLine.Frags : scoreLine.kills;
                killsText.text = kills.ToString();
                damageText.text = UIUtils.GetFormatedStringForBigValues(scoreLine.damage);
            }

            Reward repairReward = match.matchResult.repair;
            var repair = 0;

            // Without a repair reward, repair stays 0 and the repair text keeps whatever it showed
            // before.
            if (match.matchResult.repair != null)
            {
                repair = repairReward.softAmount;
                repairText.text = UIUtils.GetFormatedStringForBigValues(repair);
            }

            // The league line needs league data, a destination division and an available league.
            // Otherwise the score panel is hidden, and nothing in this method shows it again.
            if (match.matchResult.League != null
                && match.matchResult.League.Transition.To.Division != null
                && MenuContext.LeagueManager.IsLeagueAvailable())
            {
                var toTransition = match.matchResult.League.Transition.To;
                var fromTransition = match.matchResult.League.Transition.From;

                var diff = toTransition.Scores - fromTransition.Scores;
                // Only zero or positive differences get a "+" prefix. For example, going from 1000
                // to 1030 shows "+30" followed by the new total 1030 in grey.
                string positiveSign = diff >= 0 ? "+" : string.Empty;

                scoreText.text = string.Format("{0}{1} <color=#9D9D9D>({2})</color>",
                    positiveSign,
                    UIUtils.GetFormatedStringForBigValues(diff),
                    UIUtils.GetFormatedStringForBigValues(toTransition.Scores));
            }
            else
            {
                _scorePanel.SetActive(false);
            }

            // If there is no N_DAY_WIN reward, both win-count panels are left as they were.
            Reward winNumberReward = _rewardsSubService.FindRewardForType("N_DAY_WIN");

            if (winNumberReward != null)
            {
                _winNumber = _rewardsSubService.GetRewardForType(false, winNumberReward).Count;
                // Shows the bonus only while _winNumber fits the nDayWinSoft list. For example, a
                // count of 2 reads element 1.
                if (_winNumber <= Player.serverCustomParamsData.nDayWinSoft.Count)
                {
                    emptyPanel.SetActive(false);
                    winCountPanel.SetActive(true);

                    winCountTitleText.text = Localization.GetText(string.Format(PostCombatWinBonusTitleTag, _winNumber), false);
                    winCountText.text = string.Format("+{0}", UIUtils.GetFormattedStringForMoney(Player.serverCustomParamsData.nDayWinSoft[_winNumber - 1]));
                }
                else
                {
                    emptyPanel.SetActive(true);
                    winCountPanel.SetActive(false);
                }
            }

            // Video ad rewards are added only once the ad service reports that an ad was shown.
            Reward videoAdReward = _videoAdSubService.VideoAdShowed ? _rewardsSubService.FindRewardForType("VIDEO_AD_REWARD") : null;
            Reward premiumVideoAdReward = _videoAdSubService.VideoAdShowed ? _rewardsSubService.FindRewardForType("PREMIUM_VIDEO_AD_REWARD") : null;

            // Premium counts as bought in this battle when the stored purchase battle id equals
            // this match's battleId.
            bool isPremiumBoughtInthisBattle = !string.IsNullOrEmpty(ApplicationContext.RuntimeStorageService.PremiumBoughtBattleId) && string.Equals(match.battleId, ApplicationContext.RuntimeStorageService.PremiumBoughtBattleId);
            Reward totalReward = _rewardsSubService.FindRewardForType("TOTAL");
            PostCombatRewardsSubService.RewardWrapper wrapper;
            PostCombatRewardsSubService.RewardWrapper premiumWrapper;

            // Players who already had premium before this battle get the PREMIUM reward in the
            // normal column. Everyone else sees availablePremium added only to the premium column,
            // which shows what premium would have paid.
            if (Player.isPremium && !isPremiumBoughtInthisBattle)
            {
                Reward premiumReward = _rewardsSubService.FindRewardForType("PREMIUM");
                wrapper = _rewardsSubService.GetRewardForType(true, totalReward, repairReward, premiumReward, videoAdReward);
                premiumWrapper = _rewardsSubService.GetRewardForType(false, totalReward, repairReward, premiumVideoAdReward);
            }
            else
            {
                wrapper = _rewardsSubService.GetRewardForType(false, totalReward, repairReward, videoAdReward);
                premiumWrapper = _rewardsSubService.GetRewardForType(false, totalReward, repairReward, match.matchResult.availablePremium, premiumVideoAdReward);
            }

            _hcNormal = wrapper.HcReward;
            _scNormal = wrapper.ScReward;
            _xpNormal = wrapper.XpReward;

            _hcPremium = premiumWrapper.HcReward;
            _scPremium = premiumWrapper.ScReward;
            _xpPremium = premiumWrapper.XpReward;

            // The gacha token count is identical in both columns. Its rows are shown, and their
            // icons swapped, only when the count is not void.
            CurrencyCount gachaToken = _rewardsSubService.GetRewardForType(false, "PERMA_GACHA_REWARD").GachaTokens;
            bool hasGachaToken = !gachaToken.IsVoid;
            _gachaTokenText.transform.parent.gameObject.SetActive(hasGachaToken);
            _gachaTokenPremiumText.transform.parent.gameObject.SetActive(hasGachaToken);
            if (hasGachaToken)
            {
                ChangeIconById.Change(gachaToken.CurrencyType.ToString(), festivalNormalCurrencyIcon);
                ChangeIconById.Change(gachaToken.CurrencyType.ToString(), festivalPremiumCurrencyIcon);

                _gachaRewardNormal = gachaToken.Count;
                _gachaRewardPremium = gachaToken.Count;
            }

            float maxExperience;

            // Scale for both bars. After a win it is _scPremium, so the premium bar is full. After
            // a loss it is _scPremium + (_scNormal + |repair|) / 2 with integer division. For
            // example, premium 200, normal 100 and repair -50 give 275, so the normal bar is
            // 100/275 × 709.7 ≈ 258.1 and the premium bar ≈ 516.1.
            if (match.battleResult.Result == BattleResult.BattleWon)
            {
                maxExperience = _scPremium;
            }
            else
            {
                maxExperience = _scPremium + (_scNormal + Mathf.Abs(repair)) / 2;
            }

            // A zero or negative value gives a zero-width bar.
            _normalLength = _scNormal <= 0 ? 0f : _scNormal / maxExperience * _allLength;
            _premiumLength = _scPremium <= 0 ? 0f : _scPremium / maxExperience * _allLength;
        }

        public void PlayNewAnimation()
        {
            // Unsubscribes first so that repeated calls never stack TimerExpired handlers.
            _rewardTimer.TimerPostCombatExpiredEvent -= TimerExpired;

            if (_animation == null)
            {
                _animation = GetComponent<Animation>();
            }

            var animationName = string.Empty;

            if (Player.isPremium)
            {
                // When premium is near its end, the button offers prolongation; after a win, timer
                // expiry switches the label back to the buy text.
                if (Player.premiumRestTime <= Player.premiumProlongateThreshold)
                {
                    premiumButtonText.text = Localization.GetText(PostCombatProlongatePremiumTag, true);

                    if (ApplicationContext.MatchStorage.LastMatchInfo.battleResult.Result == BattleResult.BattleWon)
                    {
                        _rewardTimer.TimerPostCombatExpiredEvent += TimerExpired;
                    }

                    animationName = "LittlePremium";
                }
                else
                {
                    // When premium has plenty of time left, the button is hidden through alpha.
                    // The clip name then becomes, for example, "PremiumWin" or "PremiumLose".
                    premiumButtonCanvasGroup.alpha = 0f;
                    animationName = "Premium";
                }
            }
            else
            {
                animationName = "Normal";
            }

            string clipName = string.Format("{0}{1}",
                                            animationName,
                                            ApplicationContext.MatchStorage.LastMatchInfo.battleResult.Result == BattleResult.BattleWon
                                            ? "Win"
                                            : "Lose");

            // A repeated request for the same clip does not restart it, although the button
            // changes above still apply. AnimationFinished clears the name, so the next call plays
            // again.
            if (clipName == _playingClipName)
            {
                return;
            }

            _playingClipName = clipName;

            // Both bars are zeroed before playback. Stop followed by Play restarts the clip, and
            // speed 1 undoes any SpeedUpAnimation.
            SetupProgress();

            _animation.Stop();
            _animation.Play(_playingClipName);
            _animation[_playingClipName].speed = 1;
        }

        /// <summary>
        /// Runs the current clip at ten times speed; does nothing when no clip is playing.
        /// </summary>
        public void SpeedUpAnimation()
        {
            if (!string.IsNullOrEmpty(_playingClipName))
            {
                _animation[_playingClipName].speed = 10;
            }
        }

        /// <summary>
        /// Re-fills first so the now-available video ad rewards enter the totals, then requests the
        /// clip again.
        /// </summary>
        public void OnVideoAdShowed()
        {
            FillPersonalStats();
            PlayNewAnimation();
        }

        #endregion

        #region Animations

        private void PlayAnimation()
        {
            _animation.Play(_playingClipName);
        }

        private void StopAnimation()
        {
            _animation.Stop();
        }

        /// <summary>
        /// When re-enabled mid-clip, zeroes the bars and plays the stored clip again.
        /// </summary>
        private void OnEnable()
        {
            if (!string.IsNullOrEmpty(_playingClipName))
            {
                SetupProgress();
                PlayAnimation();
            }
        }

        private void OnDisable()
        {
            if (!string.IsNullOrEmpty(_playingClipName))
            {
                StopAnimation();
            }
        }

        /// <summary>
        /// Detaches TimerExpired from the timer, which may outlive this widget.
        /// </summary>
        protected override void OnDestroy()
        {
            if (_rewardTimer != null)
            {
                _rewardTimer.TimerPostCombatExpiredEvent -= TimerExpired;
            }

            base.OnDestroy();
        }

        #endregion
        #region Counters-animations

        /// <summary>
        /// Animates numerical values of received rewards
        /// </summary>
        /// <param name="time">Duration of animation</param>
        /// <returns>Coroutine</returns>
        private IEnumerator AnimateNormalRewardCountersCoroutine(float time)
        {
            // Step values are per-second rates. Each frame shows the current counter, then adds
            // rate × frame time cut to an int. The exact totals are written later by
            // StopNormalCounters.
            float animationTime = time;

            float hcStep = _hcNormal / animationTime;
            float scStep = _scNormal / animationTime;
            float xpStep = _xpNormal / animationTime;
            float pumpkinsStep = _gachaRewardNormal / animationTime;

            int hcCounter = 0;
            int scCounter = 0;
            int xpCounter = 0;
            int pumpkinsCounter = 0;

            while (animationTime > 0)
            {
                hcNormalText.text = UIUtils.GetFormatedStringForBigValues(hcCounter);
                scNormalText.text = UIUtils.GetFormatedStringForBigValues(scCounter);
                xpNormalText.text = UIUtils.GetFormatedStringForBigValues(xpCounter);
                _gachaTokenText.text = UIUtils.GetFormatedStringForBigValues(pumpkinsCounter);

                hcCounter += (int)(hcStep * Time.deltaTime);
                scCounter += (int)(scStep * Time.deltaTime);
                xpCounter += (int)(xpStep * Time.deltaTime);
                pumpkinsCounter += (int)(pumpkinsStep * Time.deltaTime);

                animationTime -= Time.deltaTime;
                yield return null;
            }
        }

        /// <summary>
        /// Animates numerical values of received rewards with premium
        /// </summary>
        /// <param name="time">Duration of animation</param>
        /// <returns>Coroutine</returns>
        private IEnumerator AnimatePremiumRewardCountersCoroutine(float time)
        {
            // Same counting as the normal coroutine, but over the premium totals and the premium
            // text fields.
            float animationTime = time;

            float hcStep = _hcPremium / animationTime;
            float scStep = _scPremium / animationTime;
            float xpStep = _xpPremium / animationTime;
            float pumpkinsStep = _gachaRewardPremium / animationTime;

            int hcCounter = 0;
            int scCounter = 0;
            int xpCounter = 0;
            int pumpkinsCounter = 0;

            while (animationTime > 0)
            {
                hcPremiumText.text = UIUtils.GetFormatedStringForBigValues(hcCounter);
                scPremiumText.text = UIUtils.GetFormatedStringForBigValues(scCounter);
                xpPremiumText.text = UIUtils.GetFormatedStringForBigValues(xpCounter);
                _gachaTokenPremiumText.text = UIUtils.GetFormatedStringForBigValues(pumpkinsCounter);

                hcCounter += (int)(hcStep * Time.deltaTime);
                scCounter += (int)(scStep * Time.deltaTime);
                xpCounter += (int)(xpStep * Time.deltaTime);
                pumpkinsCounter += (int)(pumpkinsStep * Time.deltaTime);

                animationTime -= Time.deltaTime;
                yield return null;
            }
        }

        /// <summary>
        /// StopAllCoroutines also ends the premium and bar coroutines. It then writes the exact
        /// normal totals and sets the light bar to _normalLength.
        /// </summary>
        public void StopNormalCounters()
        {
            StopAllCoroutines();
            hcNormalText.text = UIUtils.GetFormatedStringForBigValues(_hcNormal);
            scNormalText.text = UIUtils.GetFormatedStringForBigValues(_scNormal);
            xpNormalText.text = UIUtils.GetFormatedStringForBigValues(_xpNormal);
            _gachaTokenText.text = UIUtils.GetFormatedStringForBigValues(_gachaRewardNormal);

            Vector2 sizeDelta = _lightProgress.sizeDelta;
            sizeDelta.x = _normalLength;
            _lightProgress.sizeDelta = sizeDelta;
        }

        /// <summary>
        /// Also ends every coroutine on this widget. For premium players the light bar is set to
        /// _premiumLength; for others the dark bar is.
        /// </summary>
        public void StopPremiumCounters()
        {
            StopAllCoroutines();
            hcPremiumText.text = UIUtils.GetFormatedStringForBigValues(_hcPremium);
            scPremiumText.text = UIUtils.GetFormatedStringForBigValues(_scPremium);
            xpPremiumText.text = UIUtils.GetFormatedStringForBigValues(_xpPremium);
            _gachaTokenPremiumText.text = UIUtils.GetFormatedStringForBigValues(_gachaRewardPremium);

            if (Player.isPremium)
            {
                Vector2 sizeDelta = _lightProgress.sizeDelta;
                sizeDelta.x = _premiumLength;
                _lightProgress.sizeDelta = sizeDelta;
            }
            else
            {
                Vector2 sizeDelta = _darkProgress.sizeDelta;
                sizeDelta.x = _premiumLength;
                _darkProgress.sizeDelta = sizeDelta;
            }
        }

        /// <summary>
        /// time is in seconds, since the coroutines subtract Time.deltaTime from it.
        /// </summary>
        public void StartNormalCounters(float time)
        {
            StartCoroutine(AnimateNormalRewardCountersCoroutine(time));
            StartCoroutine(TotalProgressAnimationCoroutine(time));
        }

        public void StartPremiumCounters(float time)
        {
            StartCoroutine(AnimatePremiumRewardCountersCoroutine(time));
            StartCoroutine(PremiumProgressAnimationCoroutine(time));
        }

        /// <summary>
        /// Has no effect for non-premium players, whose font sizes stay as they are.
        /// </summary>
        public void ChangeCountersFontSize()
        {
            if (Player.isPremium)
            {
                hcNormalText.fontSize = passiveFontSize;
                scNormalText.fontSize = passiveFontSize;
                xpNormalText.fontSize = passiveFontSize;
                _gachaTokenText.fontSize = passiveFontSize;

                hcPremiumText.fontSize = activeFontSize;
                scPremiumText.fontSize = activeFontSize;
                xpPremiumText.fontSize = activeFontSize;
                _gachaTokenPremiumText.fontSize = activeFontSize;
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Clears the clip name first, so OnEnable, OnDisable and SpeedUpAnimation become no-ops
        /// and PlayNewAnimation can play again.
        /// </summary>
        public void AnimationFinished()
        {
            _playingClipName = string.Empty;
            animationFinishedEvent.SafeInvoke();
            StopNormalCounters();
            StopPremiumCounters();
        }

        private void TimerExpired()
        {
            // Switches the button back from the prolong text to the buy text once the reward timer
            // runs out.
            premiumButtonText.text = Localization.GetText(PostCombatBuyPremiumTag, true);
        }

        #endregion

        #region Service methods

        /// <summary>
        /// Zeroes the width of both bars, keeping their heights.
        /// </summary>
        private void SetupProgress()
        {
            var normalDelta = _lightProgress.sizeDelta;
            normalDelta.x = 0;
            _lightProgress.sizeDelta = normalDelta;
            var premiumDelta = _darkProgress.sizeDelta;
            premiumDelta.x = 0;
            _darkProgress.sizeDelta = premiumDelta;
        }

        #endregion

        /// <summary>
        /// Grows the light bar by _normalLength per second while time is at least zero. With time 1
        /// it reaches about _normalLength; StopNormalCounters sets the exact width.
        /// </summary>
        private IEnumerator TotalProgressAnimationCoroutine(float time)
        {
            while (time >= 0)
            {
                var changes = _lightProgress.sizeDelta;
                changes.x += _normalLength * Time.deltaTime;
                _lightProgress.sizeDelta = changes;
                time -= Time.deltaTime;
                yield return null;
            }
        }

        /// <summary>
        /// For premium players, the light bar keeps growing by the gap between the premium and
        /// normal lengths per second, so it can continue from the normal width up to
        /// _premiumLength. Non-premium players' dark bar grows by _premiumLength per second from
        /// zero.
        /// </summary>
        private IEnumerator PremiumProgressAnimationCoroutine(float time)
        {
            while (time >= 0)
            {
                if (Player.isPremium)
                {
                    var changes = _lightProgress.sizeDelta;
                    changes.x += (_premiumLength - _normalLength) * Time.deltaTime;
                    _lightProgress.sizeDelta = changes;
                }
                else
                {
                    var changes = _darkProgress.sizeDelta;
                    changes.x += _premiumLength * Time.deltaTime;
                    _darkProgress.sizeDelta = changes;
                }
                time -= Time.deltaTime;
                yield return null;
            }
        }

        /// <summary>
        /// Passes the zero-based index of the win bonus, matching the nDayWinSoft lookup.
        /// </summary>
        public void OnWinBonusClick()
        {
            WinBonusPopup.Create(_winNumber - 1);
        }
    }
}
