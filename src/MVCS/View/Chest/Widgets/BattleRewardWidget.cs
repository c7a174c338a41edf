/*
 * Shows a battle's experience, honor and rating changes and its soft, hard and key rewards,
 * counting each value up from zero. FillReward computes the totals from the last match and the
 * reward services and stores them in fields. OnStatesPanelAppeared and OnRewardsPanelAppeared
 * start the counting coroutines on the application's shared runner and track them in
 * _fillingCoroutines, while OnSkip stops them and writes the final values at once. Init must run
 * first, because later steps read services through the stored mediator. RefillRewards recomputes
 * the totals with premium and replays both panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BattleMechs.Client.Message.Battle;
using BattleMechs.Client.Message.battle.League;
using BattleMechs.Client.Message.Battle.Event;
using Game.Core;
using Game.Logger;
using Game.Logs;
using MVCS.View.Chest.Battle;
using MVCS.View.PostCombat;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;


namespace MVCS.View.Chest.Widgets
{
    public class BattleRewardWidget : Widget
    {
        [HideInInspector] public readonly strange.extensions.signal.impl.Signal OnAnimationDone = new strange.extensions.signal.impl.Signal();
        private readonly SubLogger _logger = LoggersRepository.Get(typeof (BattleRewardWidget));

        [SerializeField] private float _moneyAnimationTime = 1f;
        [SerializeField] private float _skipAnimationSpeed = 10f;

        private Text ExpVal {
            get { return _.GetComponent<Text>("#valPanel#expVal"); }
        }

        private Text HonorVal {
            get { return _.GetComponent<Text>("#valPanel#honorVal"); }
        }

        private GameObject HonorBuffIcon {
            get { return _.GetGameObject("#valPanel#honorVal#buffIcon"); }
        }

        private Text RatingVal {
            get { return _.GetComponent<Text>("#valPanel#ratingValuePanel#ratingVal"); }
        }

        private GameObject RatingText {
            get { return _.GetGameObject("#ratingText"); }
        }

        private GameObject RatingPanel {
            get { return _.GetGameObject("#valPanel#ratingValuePanel"); }
        }

        private BattleRewardCurrencyWidget SoftReward {
            get { return _.GetComponent<BattleRewardCurrencyWidget>("#rewards#silverReward"); }
        }

        private BattleRewardCurrencyWidget HardReward {
            get { return _.GetComponent<BattleRewardCurrencyWidget>("#rewards#goldReward"); }
        }

        private BattleRewardCurrencyWidget KeysReward {
            get { return _.GetComponent<BattleRewardCurrencyWidget>("#rewards#keysReward"); }
        }

        /// <summary>
        /// Values computed by FillReward and shown both by the counting coroutines and by OnSkip.
        /// They keep earlier values when FillReward returns early or skips a part.
        /// </summary>
        private int _soft, _hard, _xp, _scoreDelta;
        private int _happeningReward;
        private PostCombatMediator _context;
        private bool _isSkipped;
        /// <summary>
        /// Counting coroutines started on the shared runner. StopAllCoroutines does not reach them,
        /// so they are stopped one by one.
        /// </summary>
        private List<Coroutine> _fillingCoroutines = new List<Coroutine>();

        public void Init(PostCombatMediator context)
        {
            SetRoot();
            SoftReward.SetupIcon("SOFT");
            HardReward.SetupIcon("HARD");
            _context = context;
            
            // All three reward widgets send clicks to the view's get-premium handler; each one
            // only dispatches while it is boostable.
            SoftReward.OnCurrencyClick.MapListener(_context.View.OnGetPremiumButtonClicked).DisposeWith(this);
            HardReward.OnCurrencyClick.MapListener(_context.View.OnGetPremiumButtonClicked).DisposeWith(this);
            KeysReward.OnCurrencyClick.MapListener(_context.View.OnGetPremiumButtonClicked).DisposeWith(this);

            SetCanBeBoostedState();
        }

        private void SetCanBeBoostedState()
        {
            // The current flag is AND-ed with premium availability, so a reward once marked
            // unboostable stays that way even if premium becomes purchasable later.
            bool premiumCanBePurchased = _context.PremiumSubService.PremiumCanBePurchased;
            SoftReward.CanBeBoosted = SoftReward.CanBeBoosted && premiumCanBePurchased;
            HardReward.CanBeBoosted = HardReward.CanBeBoosted && premiumCanBePurchased;
            KeysReward.CanBeBoosted = KeysReward.CanBeBoosted && premiumCanBePurchased;
        }
        
        private void StopFillingCoroutines()
        {
            // First stops WaitForAnimationDone, which runs on this component, then the lerps
            // running on the shared runner.
            StopAllCoroutines();
            foreach (var coroutine in _fillingCoroutines) {
                ApplicationContext.CoroutineRunner.Stop(coroutine);
            }
            _fillingCoroutines.Clear();
        }

        public void OnSkip()
        {
            // Makes the later panel callbacks return early, so no counting starts after a skip.
            _isSkipped = true;
            
            StopFillingCoroutines();

            // A faster animator plays the rest of the panel animation quickly instead of cutting
            // it.
            var animator = GetComponent<Animator>();
            if (animator != null) {
                animator.speed = _skipAnimationSpeed;
            }

            // Final values use the same formats as the counting coroutines. The rating shows its
            // own minus sign when negative and gets a plus otherwise.
            RatingVal.text = String.Format(_scoreDelta >= 0 ? "+{0}" : "{0}", UIUtils.GetFormattedStringForMoney(_scoreDelta));
            ExpVal.text = String.Format("+{0}", UIUtils.GetFormattedStringForMoney(_xp));
            HonorVal.text = String.Format("+{0}", UIUtils.GetFormattedStringForMoney(_context.ChestService.Honor.HonorDiff));
            SoftReward.CurrencyValue.text = UIUtils.GetFormattedStringForMoney(_soft);
            HardReward.CurrencyValue.text = UIUtils.GetFormattedStringForMoney(_hard);
            KeysReward.CurrencyValue.text = UIUtils.GetFormattedStringForMoney(_happeningReward);
        }
        
        protected override void OnDestroy()
        {
            // Coroutines on the shared runner outlive this component, so they are stopped before
            // it is destroyed.
            StopFillingCoroutines();
            base.OnDestroy();
        }

        public void OnStatesPanelAppeared()
        {
            if (_isSkipped) {
                return;
            }
            FillStatsPanel();
        }

        private void FillStatsPanel()
        {
            _fillingCoroutines.Add(ApplicationContext.CoroutineRunner.Start(
                UIUtils.CreateCurrencyLerpCoroutine(0, _xp, "+{0}", ExpVal, _moneyAnimationTime)));

            _fillingCoroutines.Add(ApplicationContext.CoroutineRunner.Start(
                UIUtils.CreateCurrencyLerpCoroutine(0, _context.ChestService.Honor.HonorDiff, "+{0}", HonorVal, _moneyAnimationTime)));

            _fillingCoroutines.Add(ApplicationContext.CoroutineRunner.Start(
                UIUtils.CreateCurrencyLerpCoroutine(0, _scoreDelta, _scoreDelta >= 0 ? "+{0}" : "{0}", RatingVal, _moneyAnimationTime)));
        }

        public void OnRewardsPanelAppeared()
        {
            // The animator is destroyed on the next frame whether or not the animation was
            // skipped.
            ApplicationContext.CoroutineRunner.ExecuteAtNextFrame(RemoveAnimator);

            if (_isSkipped) {
                return;
            }

            FillRewardsPanel();
            // OnAnimationDone fires once the counting time has passed. Because this coroutine runs
            // on this component, OnSkip's StopAllCoroutines cancels it.
            StartCoroutine(WaitForAnimationDone());
        }

        private void FillRewardsPanel()
        {
            _fillingCoroutines.Add(ApplicationContext.CoroutineRunner.Start(
                UIUtils.CreateCurrencyLerpCoroutine(0, _soft, "{0}", SoftReward.CurrencyValue, _moneyAnimationTime)));

            _fillingCoroutines.Add(ApplicationContext.CoroutineRunner.Start(
                UIUtils.CreateCurrencyLerpCoroutine(0, _hard, "{0}", HardReward.CurrencyValue, _moneyAnimationTime)));

            _fillingCoroutines.Add(ApplicationContext.CoroutineRunner.Start(
                UIUtils.CreateCurrencyLerpCoroutine(0, _happeningReward, "{0}", KeysReward.CurrencyValue, _moneyAnimationTime)));
        }

        public void RefillRewards(bool premiumAcquired)
        {
            // Recomputes with premium forced on, replays both panels from zero, then re-applies
            // the boost restriction.
            FillReward(premiumAcquired);
            FillStatsPanel();
            FillRewardsPanel();
            SetCanBeBoostedState();
        }

        private void RemoveAnimator()
        {
            Destroy(GetComponent<Animator>());
        }

        private IEnumerator WaitForAnimationDone()
        {
            yield return new WaitForSeconds(_moneyAnimationTime);
            OnAnimationDone.Dispatch();
            // After this the list no longer holds the lerps started so far, so a later
            // StopFillingCoroutines does not stop them.
            _fillingCoroutines.Clear();
        }

        public void FillReward(bool premiumAcquired = false)
        {
            IMatchInfo lastMatchInfo = ApplicationContext.MatchStorage.LastMatchInfo;
            
            var isOutdated = lastMatchInfo == null || lastMatchInfo.matchResult == null;
            // Without a last match result nothing changes, and the fields keep their previous
            // values.
            if (isOutdated) return;
            
            // The rating change is only taken when the league transition has a target division and
            // leagues are available. Example: scores going from 1200 to 1225 give +25, while a
            // zero change hides all rating elements.
            if (lastMatchInfo.matchResult.League != null && lastMatchInfo.matchResult.League.Transition.To.Division != null &&
                MenuContext.LeagueManager.IsLeagueAvailable()) {
                TransitionEntryMessage toEntryToMessage = lastMatchInfo.matchResult.League.Transition.To;
                TransitionEntryMessage fromEntry = lastMatchInfo.matchResult.League.Transition.From;
                int scoreDelta = toEntryToMessage.Scores - fromEntry.Scores;
                _scoreDelta = scoreDelta;
            }
            bool ratingVisuallyEnable = _scoreDelta != 0;
            RatingVal.gameObject.SetActive(ratingVisuallyEnable); 
            RatingText.gameObject.SetActive(ratingVisuallyEnable);
            RatingPanel.gameObject.SetActive(ratingVisuallyEnable);
            
            Reward repair = lastMatchInfo.matchResult.repair;
            // Video ad rewards are looked up only when an ad was shown; otherwise they enter the
            // reward sum as null.
            Reward videoAd = _context.VideoAdSubService.VideoAdShowed ? _context.RewardsSubService.FindRewardForType("VIDEO_AD_REWARD") : null;
            Reward premiumVideoAd = _context.VideoAdSubService.VideoAdShowed ? _context.RewardsSubService.FindRewardForType("PREMIUM_VIDEO_AD_REWARD") : null;
            var buffReward = Player.BuffsAvailable ? _context.RewardsSubService.FindRewardForType("BUFF") : null;
            // && binds tighter than ||, so premiumAcquired alone is enough. Otherwise premium
            // counts only when a stored purchase battle id exists and matches this battle.
            bool availablePremium = !string.IsNullOrEmpty(ApplicationContext.RuntimeStorageService.PremiumBoughtBattleId)
                && string.Equals(lastMatchInfo.battleId, ApplicationContext.RuntimeStorageService.PremiumBoughtBattleId) || premiumAcquired;
            Reward total = _context.RewardsSubService.FindRewardForType("TOTAL");
            // There are three cases. A premium player without premium bought for this battle gets
            // total, repair and the premium video ad reward. When premium is available for this
            // battle, the match's available premium is added to total, repair and the premium
            // video ad reward. Everyone else gets total, repair and the plain video ad reward.
            var resultReward = Player.isPremium && !availablePremium
                ? _context.RewardsSubService.GetRewardForType(false, total, repair, premiumVideoAd)
                : availablePremium
                    ? _context.RewardsSubService.GetRewardForType(false, total, repair, lastMatchInfo.matchResult.availablePremium, premiumVideoAd)
                    : _context.RewardsSubService.GetRewardForType(false, total, repair, videoAd);
            
            _hard = resultReward.HcReward;
            _soft = resultReward.ScReward;
            _xp = resultReward.XpReward;

            var permaTokensReward = _context.RewardsSubService.GetRewardForType(false, "PERMA_GACHA_REWARD");
            var chestTokensReward = permaTokensReward.GachaTokens;

            // Keys are hidden when no gacha tokens are granted, and _happeningReward is only
            // overwritten when some are.
            KeysReward.TrySetActive(!chestTokensReward.IsVoid);
            if (!chestTokensReward.IsVoid) {
                KeysReward.SetupIcon(chestTokensReward.CurrencyType.ToString());
                _happeningReward = (int) chestTokensReward.Count;
            }

            // Buff marks show for multipliers above 1; without a buff reward they are left as they
            // were.
            if (buffReward != null) {
                SoftReward.SetBuff(buffReward.softMultiplier > 1);
                HonorBuffIcon.TrySetActive(buffReward.HonorMultiplier > 1);
                var gachaMultiplier = _context.RewardsSubService.GetGachaMultiplier(buffReward.FestivalMultiplier);
                KeysReward.SetBuff(gachaMultiplier != null && gachaMultiplier.Multiplier > 1);
            }
        }
    }
}
