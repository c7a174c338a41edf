/*
 * Fills a PlayerList with the local player's clan mates. Fill works from cached clan data when the
 * clan controller is initialised and returns null. Otherwise it requests fresh clan details and
 * returns the request holder, and OnClanUpdated fills the list when they arrive. OnClanUpdated
 * clears the list and adds a squad or duel row for each other participant, depending on the list
 * type. It shows the empty state when clan settings are missing, the player is under the minimum
 * level, is not a member, or is the only participant. CancelFilling releases a pending request.
 */
namespace GameUI
{
    using Game.Localization;
    using BattleMechs.Client;
    using BattleMechs.Client.Message;
    using Game.Core;
    using BattleMechs.Client.Api.V1.Clans;

    public class ClanMembersList : IPlayerListFillingStrategy
    {
        private PlayerList _list;
        private Holder _clanDetails;

        public string EmptyMessage => Localization.GetText("squad/clan_list_empty_message", false);

        public Holder Fill(PlayerList list)
        {
            _list = list;
            
            if(!MenuContext.ClanController.IsInited)
                return ManualFill(list);
            else
                OnClanUpdated();

            // Null means no request is pending, so the caller has nothing to release.
            return null;
        }

        public Holder ManualFill(PlayerList list)
        {
            _list = list;
            // The holder is kept so CancelFilling can release the request.
            return _clanDetails = MenuContext.ClanController.UpdateMyClanDetails(OnClanUpdated, OnClanUpdatingFailed);
        }

        private void OnClanUpdated()
        {
            // For example, with MinClanParticipantLevel 10 a level 9 player gets an empty list
            // even when clan data exists.
            if(ClanController.ClanSettings == null || Player.level < ClanController.ClanSettings.MinClanParticipantLevel || !MenuContext.ClanController.IsClanMember)
            {
                _list.Clear();
                _list.HandleEmptyListSituation();
                _list.FinishFillingList(PlayerList.FillingStrategy.ClanMembers);
                return;
            }

            bool skippedMe = false; // marks that the player themself has already been skipped
            _list.Clear();
            int count = 0;
            for (int i = 0; i < MenuContext.ClanController.MyClanInstance.Participants.Count; i++)
            {
                ClanParticipant member = MenuContext.ClanController.MyClanInstance.Participants[i];
                // Null participants yield no wrapper and are skipped.
                ClanPlayerProfileWrapper memberProfile = member != null ? new ClanPlayerProfileWrapper(new ClanProfileWrapper(MenuContext.ClanController.MyClanInstance), member) : null;
                if (memberProfile == null)
                {
                    continue;
                }

                // Only the first entry with the player's id is skipped; a second one would be
                // added.
                if (!skippedMe && memberProfile.Player.Id == Player.id) // Skip the player themself
                {
                    skippedMe = true;
                    continue;
                }
                
                // count grows only when a row is added, so indices run 0, 1, 2 over added rows.
                // Other list types add nothing.
                if(_list.Type == PlayerList.ListType.Squad)
                    _list.AddPlayer(new SquadListElementData
                    {
                        ClanPlayerProfileWrapperData = memberProfile, PlayerId = memberProfile.Player.Id,
                        ElementType = BattleMechs.Client.Api.V1.Squads2.Relation.ClanMember, 
                        index = count++
                        }, PlayerList.FillingStrategy.ClanMembers);
                
                else if(_list.Type == PlayerList.ListType.Duel)
                    _list.AddPlayer(new DuelListElementData
                        {
                            ClanPlayerProfileWrapperData = memberProfile, PlayerId = memberProfile.Player.Id,
                            ElementType = BattleMechs.Client.Api.V1.Duels.Relation.ClanMember, index = count++
                            }, PlayerList.FillingStrategy.ClanMembers);
            }

            _list.FinishFillingList(PlayerList.FillingStrategy.ClanMembers);

            if (MenuContext.ClanController.MyClanInstance.Participants.Count == 1 && skippedMe) // display empty list in case when the player is the only one in the clan
            {
                _list.HandleEmptyListSituation();
            }
        }

        public void CancelFilling()
        {
            // Releases the holder from ManualFill; the immediate path in Fill stores none.
            Holder.SafeRelease(ref _clanDetails);
        }

        private void OnClanUpdatingFailed(int code, ResponseError error, ErrorMessage message)
        {
            // A failed update only switches the list to its error state; rows already present
            // stay.
            _list.HandleErrorSituation();
        }
    }
}
