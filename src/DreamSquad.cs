/*
 * Keeps five fixed squad slots that combine quest mech data with invitable friends. Each Apply or
 * Update mutates the existing member objects in place. Each changed member's OnUpdatedEvent fires,
 * then OnMembersUpdated fires once. The slots are created once in the constructor, so references
 * held elsewhere see every later change. AsParamForServer packs each valid member as a friend id
 * and mech id joined by '#'.
 */
using System;
using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;
using BeanWithId = BattleMechs.Client.Message.BeanWithId;
using Collection = BattleMechs.Client.Message.Collection<BattleMechs.Client.Message.IdWithString>;
using IdWithString = BattleMechs.Client.Message.IdWithString;
using InvitePostGoalInfo = BattleMechs.Client.Message.InvitePostGoalInfo;
using MechData = BattleMechs.Client.Message.InvitePostGoalInfo.MechData;
using QuestInfo = BattleMechs.Client.Message.QuestInfo;


public class DreamSquad
{
    public event Action OnMembersUpdated;
    private const int DreamSquadSize = 5;
    
    public readonly DreamSquadMember[] Members = new DreamSquadMember[DreamSquadSize];

    public DreamSquad()
    {
        for (var i = 0; i < Members.Length; i++)
        {
            Members[i] = new DreamSquadMember();
        }
    }

    public void Apply(QuestInfo questInfo)
    {
        var mechs = questInfo.goalInfo.invitePost.mechs;
        for (var i = 0; i < Members.Length; i++)
        {
            // Slots past the mech count are blanked, and mechs past five are ignored. Example: 3
            // mechs leave slots 3 and 4 empty.
            Members[i].MechId = i < mechs.Count ? mechs[i].typeId : string.Empty;
            Members[i].MechTitle = i < mechs.Count ? mechs[i].localizationKey : string.Empty;
            Members[i].OnUpdatedEvent.SafeInvoke();
        }
        OnMembersUpdated.SafeInvoke();
    }
    
    public void Apply(List<FacebookUserInfo> invitableFriends)
    {
        for (var i = 0; i < DreamSquadSize; i++)
        {
            // Slots past the friend count get null friend info.
            Members[i].FacebookInfo = i < invitableFriends.Count ? invitableFriends[i] : null;
            Members[i].OnUpdatedEvent.SafeInvoke();
        }
        OnMembersUpdated.SafeInvoke();
    }

    /// <summary>
    /// The index is not range-checked, so a value outside 0 to 4 throws.
    /// </summary>
    public void Update(int index, FacebookUserInfo friend)
    {
        Members[index].FacebookInfo = friend;
        Members[index].OnUpdatedEvent.SafeInvoke();
        OnMembersUpdated.SafeInvoke();
    }

    /// <summary>
    /// Returns the first member that has friend info but an empty Id, or null if none does.
    /// </summary>
    public DreamSquadMember NextWithoutId()
    {
        foreach (var member in Members)
        {
            if (member.FacebookInfo != null && string.IsNullOrEmpty(member.FacebookInfo.Id))
            {
                return member;
            }

        }
        return null;
    }

    /// <summary>
    /// Stricter than IsFull: every friend must also have a non-empty Id.
    /// </summary>
    public bool IsFullAndValid()
    {
        foreach (var member in Members)
        {
            if (!member.IsValid())
            {
                return false;
            }
        }
        return true;
    }

    public bool IsFull()
    {
        foreach (var member in Members)
        {
            if (member.FacebookInfo == null)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Invalid members are skipped; a member without a mech still produces a value such as "42#".
    /// </summary>
    public Collection AsParamForServer()
    {
        var result = new Collection();
        foreach (var member in Members)
        {
            if (!member.IsValid())
            {
                continue;
            }
            result.Add(new IdWithString
                           {
                               id = "referralMech",
                               value = string.Format("{0}#{1}", member.FacebookInfo.Id, member.MechId)
                           }
                      );
        }
        
        return result;
    }

    public int IndexByInfo(FacebookUserInfo info)
    {
        
        for (int i = 0; i < DreamSquadSize; i++)
        {
            if (Members[i].FacebookInfo != null)
            {
                // Compares by reference, so an equal but separate info object is not found.
                if (Members[i].FacebookInfo == info)
                {
                    return i;
                }
            }
        }
        return -1;
    }
}
