/*
 * Switches the battle result screen between a chest background and a default background, and fills
 * the header data placed on the chest background's glow.
 */
using BattleMechs.Client.Message.Battle.Event;
using Solvovel.App.Utils.Extensions;
using UnityEngine.UI;

namespace MVCS.View.Chest.Widgets
{
    public class BattleResultBackgroundWidget : Widget
    {
        private Image DefautBackground {
            get { return _.GetComponent<Image>("#defaultBackground"); }
        }

        private Image ChestBackground {
            get { return _.GetComponent<Image>("#chestBackground"); }
        }

        private PostCombat.PostCombatHeaderResultData Header {
            get { return _.GetComponent<PostCombat.PostCombatHeaderResultData>("#chestBackground#glow"); }
        }

        public void SetupResult(BattleResult battleResult)
        {
            SetRoot();
            Header.SetData();
        }

        public void SetupChest()
        {
            SetBackground(true);
        }

        public void SetupDefault()
        {
            SetBackground(false);
        }
        
        /// <summary>
        /// Resolves the root before the lookups, then shows exactly one of the two background
        /// images.
        /// </summary>
        private void SetBackground(bool chest)
        {
            SetRoot();
            ChestBackground.TrySetActive(chest);
            DefautBackground.TrySetActive(!chest);
        }

    }
}
