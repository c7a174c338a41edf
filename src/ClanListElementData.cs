/*
 * Plain data behind one clan list row, exposed as properties by ClanListElementBase; FriendsInClan
 * and Country are read by the filter list row.
 */
using System;
using GameUI;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;

public class ClanListElementData : BaseListElementData
{
    public ClanProfileWrapper ClanData;
    public ClanInviteRequestUnified InviteRequest;
    public ClanPlayerProfileWrapper ClanPlayerProfileWrapperData;
    public string Title;
    public ClanListElementType ElementType;
    public Action<ClanListElementBase> OnRowClick;
    public string Source;
    public int FriendsInClan;
    public string Country;
}
