/*
 * Wraps clan, player search and clan festival calls. Each method fills a command or query object
 * from its arguments and forwards it with both callbacks to
 * ApplicationContext.HangarClient.Request, returning that Holder. None of them uses the inherited
 * DoPost or DoGet. Most paths start with "v1/clan/", but player search, recent players and
 * recommended clans use other prefixes. Calls that need no input pass null as the body. Calls
 * whose reply carries no data take a plain Action.
 */
using System;
using System.Linq;
using BattleMechs.Client.Api;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Festival;
using BattleMechs.Client.Api.V1.Players;
using BattleMechs.Client.Message;
using Game.Core;

namespace BattleMechs.Client
{
    public class ClanResource : AbstractResource
    {
        public ClanResource() : base("clan")
        {}

        public Holder ValidateClanProperties(string clanAbbr, string clanName, string clanSlogan,
            Action<ValidateClanPropertiesResponse> onSuccess, ErrorCallback onError)
        {
            // No local checks are made; the abbreviation, name and slogan go out unchanged, null
            // included.
            var req = new ValidateClanPropertiesRequest
            {
                ClanAbbreviation = clanAbbr,
                ClanName = clanName,
                ClanSlogan = clanSlogan
            };

            return ApplicationContext.HangarClient.Request("v1/clan/validate_properties", req, onSuccess, onError);
        }

        public Holder CreateClan(CreateClanCommand createCommand, Action<CreateClanResponse> onSuccess, 
            ErrorCallback onError)
        {
            // The caller builds the whole CreateClanCommand, and it is forwarded untouched.
            return ApplicationContext.HangarClient.Request("v1/clan/create", createCommand, onSuccess, onError);
        }

        public Holder ChangeClanProperties(ChangeClanPropertiesCommand properties, Action<ChangeClanPropertiesResponse> onSuccess, ErrorCallback onError)
        {
            return ApplicationContext.HangarClient.Request("v1/clan/change_properties", properties, onSuccess, onError);
        }

        public Holder GetClanDetails(Action<GetClanDetailsResponse> onSuccess, ErrorCallback onError)
        {
            return ApplicationContext.HangarClient.Request("v1/clan/details", null, onSuccess, onError);
        }

        public Holder RemoveClan(Action onSuccess, ErrorCallback onError)
        {
            return ApplicationContext.HangarClient.Request("v1/clan/remove", null, onSuccess, onError);
        }

        public Holder RemoveParticipantFromClan(string participantId, Action onSuccess, ErrorCallback onError)
        {
            // The participant id is the only field sent, and the success callback receives no
            // data.
            var command = new RemoveParticipantFromClanCommand
            {
                ParticipantId = participantId
            };

            return ApplicationContext.HangarClient.Request("v1/clan/remove-participant-from-clan", command, onSuccess, onError);
        }

        public Holder LeaveClan(Action onSuccess, ErrorCallback onError)
        {
            return ApplicationContext.HangarClient.Request("v1/clan/leave", null, onSuccess, onError);
        }

        public Holder ChangeOwner(string newOwnerId, Action<ChangeClanOwnerResponse> onSuccess, ErrorCallback onError)
        {
            // Only the new owner's id is sent; the outcome is delivered as a
            // ChangeClanOwnerResponse.
            var command = new ChangeClanOwnerCommand
            {
                NewOwnerId = newOwnerId
            };

            return ApplicationContext.HangarClient.Request("v1/clan/change-owner", command, onSuccess, onError);
        }

        public Holder ChangeRole(string playerId, string newRole, Action<AssignRoleToClanParticipantResponse> onSuccess, ErrorCallback onError)
        {
            // playerId fills ParticipantId and newRole fills ParticipantRoleId, so the role is
            // sent as a string id rather than a typed value.
            var command = new AssignRoleToClanParticipantCommand
            {
                ParticipantId = playerId,
                ParticipantRoleId = newRole
            };

            return ApplicationContext.HangarClient.Request("v1/clan/assign_role", command, onSuccess, onError);
        }
        
        public Holder GetClanSettings(Action<GetClanSettingsResponse> onSuccess, ErrorCallback onError)
        {
            return ApplicationContext.HangarClient.Request("v1/clan/settings", null, onSuccess, onError);
        }

        public Holder FindByName(int start, int end, string partOfClanName, string country, Action<GetClansByNameResponse> onSuccess, ErrorCallback onError)
        {
            // start and end become the Window for paging, and the name fragment and country go in
            // PartOfClanName and CountryFlag. For example, FindByName(0, 20, "mech", "DE", ...)
            // sends Window(0, 20) with PartOfClanName "mech" and CountryFlag "DE".
            var req = new GetClansByNameQuery
            {
                Window =  new Window(start, end),
                PartOfClanName = partOfClanName,
                CountryFlag = country
            };

            return ApplicationContext.HangarClient.Request("v1/clan/lookup", req, onSuccess, onError);
        }

        /// <summary>
        /// byName and byTag both default to true, so a call that omits them sends both flags set;
        /// passing false for one clears only that flag. The query text goes in Query whether it
        /// holds a name or an id.
        /// </summary>
        public Holder SearchPlayers(int start, int end, string partOfPlayerNameOrId, Action<GetPlayersResponse> onSuccess, ErrorCallback onError, bool byName = true, bool byTag = true)
        {
            var req = new SearchPlayersCommand
            {
                Window =  new Window(start, end),
                Query = partOfPlayerNameOrId,
                ByName = byName,
                ByTag = byTag
            };

            // This path is "player/search", without the "v1/clan/" prefix used by the clan calls.
            return ApplicationContext.HangarClient.Request("player/search", req, onSuccess, onError);
        }

        public Holder CreateJoinToClanRequest(long clanId, string source, Action onSuccess, ErrorCallback onError)
        {
            // clanId is a long here, while participant and player ids elsewhere in this class are
            // strings. source is passed through as given.
            var req = new CreateJoinToClanRequestCommand
            {
                ClanId = clanId,
                Source = source
            };

            return ApplicationContext.HangarClient.Request("v1/clan/create-join-to-clan-request", req, onSuccess, onError);
        }

        public Holder CancelJoinToClanRequest(long clanId, string source, Action onSuccess, ErrorCallback onError)
        {
            // Carries the same two fields as the create request but is sent to the cancel path.
            var req = new CancelJoinToClanRequestCommand
            {
                ClanId = clanId,
                Source = source
            };

            return ApplicationContext.HangarClient.Request("v1/clan/cancel-join-to-clan-request", req, onSuccess, onError);
        }

        public Holder GetClanRequestsOfMembership(int start, int end, Action<GetClanRequestsOfMembershipResponse> onSuccess, ErrorCallback onError)
        {
            // Here the Window is filled through its Start and End properties instead of the
            // two-argument constructor used by the other paged calls.
            var req = new GetClanRequestsOfMembershipQuery
            {
                Window =  new Window(){ Start = start, End = end},
            };

            return ApplicationContext.HangarClient.Request("v1/clan/requests", req, onSuccess, onError);
        }

        public Holder GetClanInvitesOfMembership(int start, int end, Action<GetClanInvitesOfMembershipResponse> onSuccess, ErrorCallback onError)
        {
            var req = new GetClanInvitesOfMembershipQuery
            {
                Window = new Window(start, end),
            };

            return ApplicationContext.HangarClient.Request("v1/clan/invites", req, onSuccess, onError);
        }

        public Holder ResolveJoinToClanRequest(bool accepted, string requesterId, string source, Action onSuccess, ErrorCallback onError)
        {
            // The same path handles both outcomes; accepted carries the decision for the given
            // requester.
            var request = new ResolveJoinToClanRequestCommand
            {
                Accepted = accepted,
                RequesterId = requesterId,
                Source = source
            };

            return ApplicationContext.HangarClient.Request("v1/clan/resolve-join-to-clan-request", request, onSuccess, onError);
        }

        public Holder InvitePlayerToClan(string invitedPlayerId, string source, Action onSuccess, ErrorCallback onError)
        {
            // The invited player's id and the source are the only fields; CancelInviteToClan sends
            // the same pair to its own path.
            var req = new InvitePlayerToClanCommand
            {
                InvitedPlayerId = invitedPlayerId,
                Source = source
            };

            return ApplicationContext.HangarClient.Request("v1/clan/invite-player-to-clan", req, onSuccess, onError);
        }
        
        public Holder GetPlayersFromLastGames(Action<GetPlayersFromLastGamesResponse> onSuccess, ErrorCallback onError)
        {
            // Sends a freshly constructed GetPlayersFromLastGamesRequest rather than null, under
            // the "v1/player/" prefix.
            return ApplicationContext.HangarClient.Request("v1/player/players-from-last-games", new GetPlayersFromLastGamesRequest(), onSuccess, onError);
        }

        public Holder CancelInviteToClan(string invitedPlayerId, string source, Action onSuccess, ErrorCallback onError)
        {
            var req = new CancelInviteToClanCommand
            {
                InvitedPlayerId = invitedPlayerId,
                Source = source
            };

            return ApplicationContext.HangarClient.Request("v1/clan/cancel-invite-to-clan", req, onSuccess, onError);
        }

        public Holder GetRecommendedClans(string country, Action<GetRecommendedClansResponse> onSuccess, ErrorCallback onError)
        {
            // Only the country flag is sent, and the path has no "v1/" prefix.
            var req = new GetRecommendedClansCommand()
            {
                CountryFlag = country
            };

            return ApplicationContext.HangarClient.Request("clan/recommended-clans", req, onSuccess, onError);
        }

        public Holder GetFestivalInfo(string festivalEvent, Action<FestivalInfo> onSuccess, ErrorCallback onError)
        {
            // festivalEvent selects which festival's info is returned.
            var req = new GetFestivalInfoQuery
            {
                Event = festivalEvent
            };

            return ApplicationContext.HangarClient.Request("v1/clan/festival/get_info", req, onSuccess, onError);
        }

        public Holder DonateFunds(string festEvent, string festCurrency, int amount, Action<FestivalInfo> onSuccess, ErrorCallback onError)
        {
            // The reply is the same FestivalInfo type that GetFestivalInfo returns, so the caller
            // gets festival state back from the donation. amount is passed as is, with no check
            // here for zero or negative values.
            var req = new DonateFundsCommand()
            {
                Event = festEvent,
                Currency = festCurrency,
                Amount = amount
            };

            return ApplicationContext.HangarClient.Request("v1/clan/festival/donate_funds", req, onSuccess, onError);
        }
    }
}
