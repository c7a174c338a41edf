/*
 * Holds one duel's server state together with its two teams, and derives the local player's role,
 * team and flags from them. Apply swaps in new server state and rebuilds both teams. It compares
 * the local role and ready flag before and after, and posts a mail for each one that changed, plus
 * a general change mail every time. ApplyProfiles pushes player profiles into matching slots and
 * also posts the change mail. Player lookups search Team1 before Team2.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Duels;
using Common;
using Common.Message.Api.V1.Duels;
using Game.Core;
using Game.Mail;
using Game.Mail.DuelMailMessages;
using DuelPlayer = Common.Message.Api.V1.Duels.DuelPlayer;

public class DuelInfo
{
    public enum Role
    {
        DuelMaster,                 //хозяин дуэли
        TeamLeaderPendingInvite,    //лидер команды, но еще не получил инвайт
        TeamLeader,                 //лидер команды
        Member,                     //рядовой участник
        None,                       //не в дуэли
        Master = DuelMaster,
        Leader = DuelMaster,
        Queue = DuelMaster,
        NotParticipant = None
    }

    public string Id { get; private set; }

    public Duel State { get; private set; }

    public DuelTeam Team1 { get; private set; }

    public DuelTeam Team2 { get; private set; }

    public DuelInfo(string id, Duel state)
    {
        Id = id;
        State = state;
        // Team numbers 1 and 2 match the indices used by TeamByIndex.
        Team1 = new DuelTeam(State.Team1, 1);
        Team2 = new DuelTeam(State.Team2, 2);
    }

    public void Apply(Duel serverDuelInfo)
    {
        // Role and ready flag are read before State is replaced, so a change can be detected. With
        // no previous state the old role counts as None.
        Role oldMyRole = State != null ? MyRole : Role.None;
        bool oldReadyFlag = MyTeam != null && MyTeam.Ready;

        State = serverDuelInfo;
        // Fresh DuelTeam objects are built from the new state, so teams fetched before Apply no
        // longer reflect the duel.
        Team1 = new DuelTeam(State.Team1, 1);
        Team2 = new DuelTeam(State.Team2, 2);
                
        Role newMyRole = State != null ? MyRole : Role.None;
        bool newReadyFlag = MyTeam != null && MyTeam.Ready;

        if(oldMyRole != newMyRole)
        {
            MailMessenger.AddMessageToInbox(new DuelMyRoleChangedMessage(newMyRole));
        }

        if(oldReadyFlag != newReadyFlag)
        {
            MailMessenger.AddMessageToInbox(new DuelReadyFlagChangedMessage(newReadyFlag));
        }
                
        // Posted on every Apply, even when neither role nor ready flag changed.
        MailMessenger.AddMessageToInbox(new DuelChangedLocalMessage());
    }
    
    public void ApplyProfiles(Dictionary<string, PlayerProfile> profiles)
    {
        foreach (KeyValuePair<string, PlayerProfile> kvp in profiles)
        {
            // Each profile is offered to both teams; ids with no slot in either team are ignored.
            var slot = Team1?.GetPlayerSlot(kvp.Key);
            
            slot?.ApplyProfile(kvp.Value);

            slot = Team2?.GetPlayerSlot(kvp.Key);

            slot?.ApplyProfile(kvp.Value);
        }

        MailMessenger.AddMessageToInbox(new DuelChangedLocalMessage());
    }

    public DuelTeam TeamByIndex(int index)
    {
        // Any index other than 1 returns Team2, for example 0 or 3.
        return index == 1 ? Team1 : Team2;
    }

    public bool CanAddOpponent
    {
        // True only for the master while Team2 has no slots, whether its list is null or empty.
        get { return IsMaster && (Team2.Slots == null || !(Team2.Slots.Count > 0)); }
    }

    public string MasterId
    {
        get { return State.MasterId; }
    }

    public bool IsMaster
    {
        get { return string.Equals(Player.id, MasterId); }
    }
    
    public Role MyRole
    {
        get { return PlayerRole(Player.id); }
    }
    
    public bool AllowToSetReadyFlag
    {
        // Ready can be set when single-team games are allowed, or when Team2 has at least one
        // active player.
        get { return State.AllowSingleTeamGame || (Team2.Slots != null && Team2.ActivePlayersCount > 0); }
    }

    public DuelSlot GetPlayerSlot(string playerId)
    {
        // Team1 is searched first, so an id found in both teams yields its Team1 slot.
        DuelSlot playerSlot = Team1.GetPlayerSlot(playerId);

        if(playerSlot != null)
        {
            return playerSlot;
        }

        playerSlot = Team2.GetPlayerSlot(playerId);

        return playerSlot;
    }

    public Role PlayerRole(string playerId)
    {
        // Checks run in order: the master is reported as DuelMaster even if they also lead a team,
        // and only then are the team leaders checked.
        if(string.Equals(MasterId, playerId))
        {
            return Role.DuelMaster;
        }
        
        if(string.Equals(playerId, Team1.LeaderId))
        {
            return Role.TeamLeader;
        }

        if(string.Equals(playerId, Team2.LeaderId))
        {
            return Role.TeamLeader;
        }

        DuelTeam team = TeamById(playerId);

        if(team == null)
        {
            return Role.None;
        }
        
        // A team member whose team has slots but no leader yet is pending an invite. This does not
        // apply in an admin-made duel, where the member stays Member.
        if (team.Slots != null && team.Slots.Count > 0 && string.IsNullOrEmpty(team.LeaderId) && !IsMadeByAdmin)
        {
            return Role.TeamLeaderPendingInvite;
        }

        return Role.Member;
    }

    public List<string> MembersWithoutProfile()
    {
        List<string> members = Team1.MembersWithoutProfile();
        members.AddRange(Team2.MembersWithoutProfile());

        return members;
    }


    public DuelTeam MyTeam
    {
        get { return TeamById(Player.id); }
    }

    public DuelTeam TeamById(string playerId)
    {
        if (Team1 != null && Team1.IsMemberOfTeam(playerId))
        {
            return Team1;
        }

        if (Team2 != null && Team2.IsMemberOfTeam(playerId))
        {
            return Team2;
        }

        return null;
    }
    
    public bool HaveMembersBesidesMe
    {
        get
        {
            // One slot or fewer means nobody besides the local player. Otherwise the local slot is
            // skipped, and only online or offline members count; other slot states are ignored.
            if(MyTeam.Slots.Count <= 1)
            {
                return false;
            }

            for(int i = 0; i < MyTeam.Slots.Count; ++i)
            {
                if(string.Equals(MyTeam.Slots[i].PlayerId, Player.id))
                {
                    continue;
                }

                if(MyTeam.Slots[i].State == DuelSlot.SlotState.OnlineMember
                    || MyTeam.Slots[i].State == DuelSlot.SlotState.OfflineMember)
                {
                    return true;
                }
            }

            return false;
        }
    }
    public bool IsPLayerInBattle(string playerId)
    {
        DuelTeam team = TeamById(playerId);

        // Players outside both teams, or in a team with no slot list, count as not in battle.
        if (team == null || team.Slots == null)
        {
            return false;
        }

        DuelSlot playerSlot = team.GetPlayerSlot(playerId);

        return playerSlot != null && playerSlot.InGame;
    }

    public bool IsMadeByAdmin
    {
        // A null or empty master id marks a duel made by an admin; PlayerRole then never returns
        // TeamLeaderPendingInvite.
        get { return string.IsNullOrEmpty(MasterId);  }
    }
}
