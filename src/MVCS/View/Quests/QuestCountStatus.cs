/*
 * Shows a received-count and limit pair for quests. It turns the count red and shows a warning
 * icon only when the count exactly equals the limit and the clan league flag is set.
 */
using Solvovel.App.Components;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.Extensions;
using UnityEngine.UI;
using UnityEngine;

namespace MVCS.View.Quests
{
    public class QuestCountStatus : LinkNode, IItemRenderer<QuestLimitInfo>
    {
        private TextLinks NumQuests
        {
            get { return RequireLinks<TextLinks>("#num-quests"); }
        }

        private TextLinks LimitQuests
        {
            get { return RequireLinks<TextLinks>("#limit-quests"); }
        }

        private GameObject WarningIcon
        {
            get { return GetGameObject("#warning-icon"); }
        }

        public void SetData(QuestLimitInfo data)
        {
            NumQuests.Value.text = data.ReceivedQuests.ToString();
            LimitQuests.Value.text = data.QuestLimit.ToString();
            // Only exact equality counts as reached: with 5 received, a limit of 5 and the league
            // enabled it is true, but with 6 received it stays false.
            bool isLimitReached = data.ReceivedQuests == data.QuestLimit && data.IsClanLeagueEnabled;
            NumQuests.Value.color = isLimitReached ? Color.red : Color.white;
            WarningIcon.TrySetActive(isLimitReached);
        }
    }
}
