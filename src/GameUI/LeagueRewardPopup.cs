/*
 * Popup that shows the currency reward and division art for either a league change or an end of
 * season. Each of the two Create overloads instantiates the prefab and stores one source. OnShow
 * fills the popup from the league result if present, otherwise from the season transaction. Close
 * registers the matching reward with the league manager before closing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    using BattleMechs.Client.Api.V1.Leagues;
    using BattleMechs.Client.Message.Battle;
    using BattleMechs.Client.Message.Services;

    public class LeagueRewardPopup : Window
    {
        #region fields
        [SerializeField]
        private Text _title;

        [SerializeField]
        private GameObject _hint;

        [SerializeField]
        private Text _leagueName;

        [SerializeField]
        private Text _hc;

        [SerializeField]
        private Text _sc;

        [SerializeField]
        private Text _wp;

        [SerializeField]
        private LeagueIcon _art;

        [SerializeField]
        private GameObject _rewardPanel;

        /// <summary>
        /// Each Create overload sets just one of these two; the other stays null.
        /// </summary>
        private LeagueResultMessage _leagueResultMessage;
        private EndSeasonTransaction _endSeasonTransaction;

        private const string _leagueRewardTitleTag = "league/popup_header";
        private const string _seasonRewardTitleTag = "league/popup_header_season";
        private const string _prefabPath = "UI/Popups/LeagueRewardPopup";
        #endregion

        #region methods
        public static LeagueRewardPopup Create(LeagueResultMessage leagueResultMessage)
        {
	        LeagueRewardPopup popup = UIUtils.InstantinateElement(_prefabPath).GetComponent<LeagueRewardPopup>();
	        popup._leagueResultMessage = leagueResultMessage;

            return popup;
        }

        public static LeagueRewardPopup Create(EndSeasonTransaction endSeasonTransaction)
        {
	        LeagueRewardPopup popup = UIUtils.InstantinateElement(_prefabPath).GetComponent<LeagueRewardPopup>();
	        popup._endSeasonTransaction = endSeasonTransaction;

            return popup;
        }

        public override void OnShow()
        {
            base.OnShow();

            // The league result wins if both are set; the season path also needs a non-null
            // Transaction.
            if (_leagueResultMessage != null)
            {
                FillLeagueRewardInfo();
            }
            else if (_endSeasonTransaction != null && _endSeasonTransaction.Transaction != null)
            {
                FillSeasonRewardInfo();
            }
        }

        public override void Close()
        {
            // The two checks are independent, so if both sources were set both rewards would be
            // registered.
            if (_leagueResultMessage != null)
            {
                Game.Core.MenuContext.LeagueManager.RegisterRewardForDivisionChange(_leagueResultMessage.Transition.To.Division);
            }

            if (_endSeasonTransaction != null && _endSeasonTransaction.Transaction != null)
            {
                Game.Core.MenuContext.LeagueManager.RegisterSeasonReward();
            }

            base.Close();
        }

        private void FillLeagueRewardInfo()
        {
            // Arguments go in the order soft, hard, WP, followed by a fourth value fixed at 0.
            Price reward = new Price(
                _leagueResultMessage.RewardSoft,
                _leagueResultMessage.RewardHard,
                _leagueResultMessage.RewardWp,
                0);

            this.SetRewardPanel(reward);

            this._leagueName.text = LeagueLocUtils.GetDivisionLocalizationString(_leagueResultMessage.Transition.To.Division);
            this._art.SetDivision(_leagueResultMessage.Transition.To.Division);

            // Only the league-result path hides the hint; the season path leaves it as the prefab
            // has it.
            _hint.SetActive(false);

            _title.text = Game.Localization.Localization.GetText(_leagueRewardTitleTag);
        }

        private void FillSeasonRewardInfo()
        {
            Price reward = new Price(
                _endSeasonTransaction.Transaction.RewardSoft,
                _endSeasonTransaction.Transaction.RewardHard,
                _endSeasonTransaction.Transaction.RewardWp,
                0);

            this.SetRewardPanel(reward);

            _title.text = Game.Localization.Localization.GetText(_seasonRewardTitleTag);

            this._leagueName.text = LeagueLocUtils.GetDivisionLocalizationString(_endSeasonTransaction.PreviousSeasonDivision);
            this._art.SetDivision(_endSeasonTransaction.PreviousSeasonDivision);
        }

        private void SetRewardPanel(Price reward)
        {
            // If any of the three currencies is present, each label's parent row is shown only for
            // a currency that has a value. For example, soft 500 with hard 0 and WP 0 shows only
            // the soft row. If none is present, the whole panel is hidden instead.
            if (reward.Has(Price.CurrencyType.HARD) || reward.Has(Price.CurrencyType.SOFT) || reward.Has(Price.CurrencyType.WP))
            {
                this._hc.text = UIUtils.GetFormattedStringForMoney(reward.Get(Price.CurrencyType.HARD));
                // The label's parent object is the currency row, so this shows or hides icon and
                // text together; the text is set even when the row stays hidden.
                this._hc.gameObject.transform.parent.gameObject.SetActive(reward.Has(Price.CurrencyType.HARD));

                this._sc.text = UIUtils.GetFormattedStringForMoney(reward.Get(Price.CurrencyType.SOFT));
                this._sc.gameObject.transform.parent.gameObject.SetActive(reward.Has(Price.CurrencyType.SOFT));

                this._wp.text = UIUtils.GetFormattedStringForMoney(reward.Get(Price.CurrencyType.WP));
                this._wp.gameObject.transform.parent.gameObject.SetActive(reward.Has(Price.CurrencyType.WP));
            }
            else
            {
                _rewardPanel.SetActive(false);
            }
        }
        #endregion
    }
}
