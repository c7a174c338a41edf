/*
 * Popup that shows one player's card, plus their clan card if they belong to a clan, with context
 * buttons laid out by a strategy object. One Create overload takes a plain profile and uses
 * PlayerStrategy. The other takes an invite or request, wraps its target player, and uses
 * InviteRequestStrategy. Start places the info elements and swaps the caption when the player is
 * in the viewer's own clan. OnShow builds the buttons and subscribes to clan updates, and OnHide
 * unsubscribes. Every update rebuilds the buttons so they match the viewer's current clan state.
 */
using BattleMechs.Client.Api;
using BattleMechs.Client.Api.V1.Clans;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI {
    public class ClanPlayerBasePopup : ClanContextBasePopup {
        public ClanPlayerProfileWrapper ClanPlayer;        
        [SerializeField]
        private Text _isInClanLabel;
        private const string ClanListElementSinglePrefab = "UI/ListElements/ClanListElementSingle";
        private const string ClanMemberListElementSinglePrefab = "UI/ListElements/ClanMemberListElementSingle";
        private const string ThisPopupPrefabPath = "UI/Popups/ClanPlayerBasePopup";
        private const string _clanMemberTag = "ClanMember";
        
        public static ClanPlayerBasePopup Create(ClanPlayerProfileWrapper player, string source) {
            var popup = CreatePopup<ClanPlayerBasePopup>(ThisPopupPrefabPath);
            popup.ClanPlayer = player;
            popup.LayoutStrategy = new PlayerStrategy(popup._buttons, player, popup, source);
            return popup;
        }

        public static ClanPlayerBasePopup Create(ClanInviteRequestUnified inviteRequest, string source) {
            var popup = CreatePopup<ClanPlayerBasePopup>(ThisPopupPrefabPath);
            popup.ClanInviteRequest = inviteRequest;
            popup.ClanPlayer = new ClanPlayerProfileWrapper(inviteRequest.PlayerTarget);
            popup.LayoutStrategy = new InviteRequestStrategy(popup._buttons, inviteRequest, popup, source);
            return popup;
        }
        
        public override void Start() {
            // Slot 0 holds the player card, and slot 2 below holds the clan card.
            var clanInfoInstance = AddInfoElement<ClanMemberListElementSingle>(0, ClanMemberListElementSinglePrefab);
            clanInfoInstance.Set(ClanPlayer, ClanListElementType.PlayerSingle);

            // The "in clan" label and clan card appear only when the player has a clan.
            if (ClanPlayer.Clan != null) {
                _isInClanLabel.gameObject.SetActive(true);
                var clanInstance = AddInfoElement<ClanListElementSingle>(2, ClanListElementSinglePrefab);
                clanInstance.Set(new ClanProfileWrapper(ClanPlayer.Clan.Details), ClanListElementType.ClanSingleForPlayer);
            }
            // The caption switches to the clan-member text only when the viewer is in a clan, the
            // player has a known role, and the player's clan id equals the viewer's clan id.
            if (Game.Core.MenuContext.ClanController.IsClanMember && 
                ClanPlayer.Role > ClanRole.Unknown &&
                ClanPlayer.Clan.Details.Id == Game.Core.MenuContext.ClanController.MyClanInstance.Id) {
                    _captionText.text = Game.Localization.Localization.GetText(_clanMemberTag);
            }
            base.Start();
        }
        
        public override void OnShow() {
            // Clearing before rebuilding keeps repeated shows or updates from stacking duplicate
            // buttons.
            _buttons.Clear();
            LayoutStrategy.BuildLayout();
            Game.Core.MenuContext.ClanController.OnMyClanUpdated += OnMyClanUpdated;
            base.OnShow();
        }

        public override void OnHide() {
            // The null check lets hiding proceed when ClanController is no longer available during
            // teardown.
            if (Game.Core.MenuContext.ClanController != null) {
                Game.Core.MenuContext.ClanController.OnMyClanUpdated -= OnMyClanUpdated;
            }
            base.OnHide();
        }

        /// <summary>
        /// Both flags are ignored; any clan update triggers a full button rebuild.
        /// </summary>
        private void OnMyClanUpdated(bool isClanMember, bool rebuildInterface) {
            _buttons.Clear();
            LayoutStrategy.BuildLayout();
        }
    }
}
