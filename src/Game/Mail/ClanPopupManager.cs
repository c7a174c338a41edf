/*
 * Turns clan notification mail into clan popups while the service runs. MailReceived switches on
 * the notification type and compares the affected and responsible player ids with the local
 * player's id and clan role. Events that need no names set one event kind that is shown after the
 * switch. Events that need names ask the friend-info resource and create the popup in its response
 * callback, so those popups appear later. Each notification is marked as read at the end, whether
 * or not a popup results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Notifications;
using static BattleMechs.Client.RestApiClient;
using Game.Core;
using Game.Localization;
using Game.Mail;
using GameUI;
using UnityEngine;

namespace Game.Mail
{
    public class ClanPopupManager : Service, IMailSubscriber<ClanNotificationReceived>
    {
        public ClanPopupManager()
        {
        }

        public override void Begin()
        {
            // MailReceived is hooked up here and removed again in End.
            MailMessenger.Subscribe<ClanNotificationReceived>(this);
        }

        public override void End()
        {
            MailMessenger.Unsubscribe<ClanNotificationReceived>(this);
        }
        
        /// <summary>
        /// Builds the popup from player names in the order of playersList, with value appended last
        /// when given. For a promotion the list is {responsible, promoted}, so the popup receives
        /// [promoter name, promoted name].
        /// </summary>
        void DelayedNotificationPlayerIds(ClanNotificationPopup.ClanStateChangeEvents noteType, List<String> playersList, string value=null)
        {
            // With an empty error handler, a failed lookup simply shows no popup.
            ErrorCallback err = (status, code, mes) => {};
            RestApiClient.FriendResource.GetFriendsInfo(playersList,
            resp =>
            {
                List<String> notifnames = new List<String>();

                // Players are sorted by their position in the request list; any returned id
                // missing from it sorts first with IndexOf -1 but is then dropped by the Contains
                // check.
                var resppl = resp.Players.OrderBy(p => playersList.IndexOf(p.Player.Id)).ToList();
                foreach (var p in resppl)
                {
                    if (playersList.Contains(p.Player.Id))
                    {
                        notifnames.Add(p.Player.Name);
                    }
                }
                // This carries the quoted slogan, which goes after the responsible player's name.
                if (value != null)
                {
                    notifnames.Add(value);
                }
                ClanNotificationPopup.Create(noteType, notifnames);

            }, err);
        }
        
        /// <summary>
        /// Requests only the local player and takes the clan name from the first returned player's
        /// clan details.
        /// </summary>
        void DelayedNotificationMyClanId(ClanNotificationPopup.ClanStateChangeEvents noteType)
        {
            ErrorCallback err = (status, code, mes) => {};
            RestApiClient.FriendResource.GetFriendsInfo(new List<string> { Player.id },
            resp =>
            {
                ClanNotificationPopup.Create(noteType, new List<String>{resp.Players[0].Clan.Details.Name});

            }, err);
        }

        public void MailReceived(ClanNotificationReceived message)
        {
            
            // Unknown means no name-free popup; cases that need no lookup overwrite it, and the
            // popup is shown once after the switch.
            ClanNotificationPopup.ClanStateChangeEvents anotherEventType = ClanNotificationPopup.ClanStateChangeEvents.Unknown;
            MyClan myClan = MenuContext.ClanController.MyClanInstance;
            switch (message.NotificationType)
            {
                case NotificationType.CLAN_PARTICIPANT_REGISTERED:
                    ClanParticipantRegistered part_reg = message.GetNotification<ClanParticipantRegistered>();
                    // When the joining player is the local player, the popup names the clan;
                    // otherwise only roles that compare above Member get a popup naming the new
                    // pilot.
                    if (part_reg.PlayerId == Player.id)
                    {
                        DelayedNotificationMyClanId(ClanNotificationPopup.ClanStateChangeEvents.YouGotAcceptedToClan);
                    }
                    else
                    {
                        if (myClan.MyRole > ClanRole.Member)
                        {
                            DelayedNotificationPlayerIds(ClanNotificationPopup.ClanStateChangeEvents.PilotJoinedToYourClan, new List<String>{part_reg.PlayerId});
                        }
                    }
                    break;
                case NotificationType.CLAN_PARTICIPANT_REMOVED:
                    ClanParticipantRemoved part_rem = message.GetNotification<ClanParticipantRemoved>();
                    // The local player sees the kick popup only when someone else removed them;
                    // leaving on their own raises nothing here.
                    if (part_rem.PlayerId == Player.id && part_rem.ResponsibleId != Player.id)
                    {
                        anotherEventType = ClanNotificationPopup.ClanStateChangeEvents.YouGotKicked;
                    }
                    // A voluntary departure, where the responsible id equals the removed id, is
                    // shown to every role other than Member.
                    if (part_rem.PlayerId != Player.id && myClan.MyRole != ClanRole.Member && part_rem.ResponsibleId == part_rem.PlayerId)
                    {
                        DelayedNotificationPlayerIds(ClanNotificationPopup.ClanStateChangeEvents.PilotLeftYourClan, new List<String>{part_rem.PlayerId});
                    }
                    break;
                case NotificationType.CLAN_REQUEST_STATUS_CHANGED: //( accepted or declined )
                    ClanRequestStateChanged stateChanged = message.GetNotification<ClanRequestStateChanged>();
                    // Only state value 2 for another player's request gives the joined popup.
                    if (stateChanged.State == 2 && stateChanged.PlayerId != Player.id)
                    {
                        DelayedNotificationPlayerIds(ClanNotificationPopup.ClanStateChangeEvents.PilotJoinedToYourClan, new List<String>{stateChanged.PlayerId});
                    }
                    break;
                case NotificationType.CLAN_PARTICIPANT_ROLE_CHANGED: // Leader promoted Member to Officer, Leader promoted Officer to Leader, 
                   
                    ClanParticipantRoleChanged roleChanged = message.GetNotification<ClanParticipantRoleChanged>();
                    // Role changes made by the local player produce no popup.
                    if (roleChanged.ResponsibleId != Player.id)
                    {
                        if (roleChanged.Exalt)
                        {
                            if (MyClan.GetPlayerRole(roleChanged.RoleId) == ClanRole.Officer)
                            {
                                
                                // An owner watching another player's promotion gets both names,
                                // promoter first; a promoted local player sees only the promoter.
                                if (roleChanged.PlayerId != Player.id && myClan.MyRole == ClanRole.Owner)
                                {
                                    // promote Member
                                    DelayedNotificationPlayerIds(ClanNotificationPopup.ClanStateChangeEvents.LeaderYourPilotGotPromoted, new List<String>{roleChanged.ResponsibleId, roleChanged.PlayerId});
                                }
                                else if (roleChanged.PlayerId == Player.id)
                                {
                                    // promote cur Player to Officer
                                    DelayedNotificationPlayerIds(ClanNotificationPopup.ClanStateChangeEvents.YouGotPromoted, new List<String>{roleChanged.ResponsibleId});
                                }
                            }
                            else if (MyClan.GetPlayerRole(roleChanged.RoleId) == ClanRole.Owner)
                            {
                                // transfered leadership
                                DelayedNotificationPlayerIds(ClanNotificationPopup.ClanStateChangeEvents.PilotBecomeALeader, new List<String>{roleChanged.PlayerId});
                            }
                        }
                        else
                        {
                            // Only a demotion of the local player to Member raises a popup, and it
                            // needs no names.
                            if (MyClan.GetPlayerRole(roleChanged.RoleId) == ClanRole.Member && roleChanged.PlayerId == Player.id)
                            {
                                // degraded cur Player
                                anotherEventType = ClanNotificationPopup.ClanStateChangeEvents.YouGotDegraded;
                            }
                        }
                    }
                    break;
                case NotificationType.CLAN_REMOVED: //( removed clan )
                    anotherEventType = ClanNotificationPopup.ClanStateChangeEvents.ClanWasDisbanded;
                    break;
                case NotificationType.CLAN_PROPERTIES_CHANGED: //( clan properties changed, key-value pairs )
                    ClanPropertiesChanged propChanged = message.GetNotification<ClanPropertiesChanged>();
                    //if leader changes slogan
                    if (propChanged.Slogan != null && !propChanged.ResponsibleId.Equals(Player.id))
                    {
                        // A slogan change by someone else shows their name followed by the quoted
                        // slogan; because the slogan is checked first, a notification with both
                        // slogan and name changes gives only this popup.
                        DelayedNotificationPlayerIds(ClanNotificationPopup.ClanStateChangeEvents.ClanMottoChanged, new List<String>{propChanged.ResponsibleId}, "\"" + propChanged.Slogan + "\"");
                    } 
                    else if (!String.IsNullOrEmpty(propChanged.Name) || !String.IsNullOrEmpty(propChanged.Abbr))
                    {
                        // Reached when there is no slogan or the local player made the change. A
                        // missing name or abbreviation comes from the current clan, so an
                        // abbreviation-only change to XY on a clan named Wolves shows [XY]Wolves.
                        var Name = !String.IsNullOrEmpty(propChanged.Name) ? propChanged.Name :MenuContext.ClanController.MyClanInstance.Name;
                        var Abbr = !String.IsNullOrEmpty(propChanged.Abbr) ? propChanged.Abbr : MenuContext.ClanController.MyClanInstance.Abbreviation;
                        ClanNotificationPopup.Create(ClanNotificationPopup.ClanStateChangeEvents.ClanNameChanged, new List<string>{string.Format("[{0}]{1}", Abbr, Name)});
                    }
                    break;
                default:
                    break;
            }
            if (anotherEventType != ClanNotificationPopup.ClanStateChangeEvents.Unknown)
            {
                // Kicks, demotions and disbanding are shown here with no name list.
                ClanNotificationPopup.Create(anotherEventType, null);
            }
            // Reached for every notification type, including ones that matched no case or
            // condition.
            MailMessenger.MarkMessageAsRead(message);
        }
    }
}
