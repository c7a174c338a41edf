/*
 * Wraps a FestivalBaseElement for a history list entry and passes either reward form to its Setup,
 * which fills the visuals.
 */
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha.Reward;
using UI_2._0.Specials.Festival;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI {
    [RequireComponent(typeof(Image))]
    public class FestivalHistoryElement : BaseListElement {
        #region MEMBERS

        /// <summary>
        /// Renders the reward; both Setup overloads only delegate to it.
        /// </summary>
        [SerializeField] private FestivalBaseElement _element;

        #endregion

        #region PUBLIC METHODS

        public void Setup(ContentItemInfo reward) {
            _element.Setup(reward);
        }

        public void Setup(RewardItemMessage reward) {
            _element.Setup(reward);
        }

        #endregion
    }
}
