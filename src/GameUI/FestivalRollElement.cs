/*
 * Roll list element whose visuals come from a FestivalBaseElement, filled from the reward carried
 * by FestivalRollElementData.
 */
using System;
using BattleMechs.Client.Message;
using UI_2._0.Specials.Festival;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI {
    public class FestivalRollElement : RollListElement {

        [SerializeField] private FestivalBaseElement _element;
	
        public override void Replicate(BaseListElementData elementData) {
            base.Replicate(elementData);
            // Data of any other type still gets the base replication but leaves the reward visuals
            // as they were.
            var festivalData = elementData as FestivalRollElementData;
            if (festivalData != null) {
                Setup(festivalData.Reward);
            }
        }

        public void Setup(RewardItemMessage reward) {
            _element.Setup(reward);
        }
    }

    [Serializable]
    public class FestivalRollElementData : BaseListElementData {
        /// <summary>
        /// Serialized reward passed to the element during replication.
        /// </summary>
        public RewardItemMessage Reward;
    }
}
