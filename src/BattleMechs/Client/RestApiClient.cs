/*
 * Holds one shared instance of each server resource class, all created together in the static
 * constructor, so callers reach an endpoint group through these static fields, for example
 * RestApiClient.SessionResource.Login. The base API address is read once from the current build
 * configuration when the class is first used. The header name constants are only declared here.
 * SubscribeToResponse and UnsubscribeFromResponse attach or detach a handler on the static
 * OnResponse event of AbstractResource, so a handler is tied to the base class and not to any
 * single resource instance.
 */
using System;
using BattleMechs.Client.Message;

namespace BattleMechs.Client 
{
    public static class RestApiClient 
	{
		/// <summary>
		/// Static readonly, so it is read once at type initialization and later changes to the
		/// build configuration are not picked up.
		/// </summary>
		public static readonly string API_URL = BuildSettings.BuildInfo.CurrentConfig.ProfileApiUrl;

		public const string SESSION_HEADER = "X-RestSession";
		public const string DATA_HEADER = "X-DATA";
		public const string ZIPPED_DATA_HEADER = "X-ZIPPED";
		public const string SIGNATURE_HEADER = "X-SIGNATURE";
		
		/// <summary>
		/// Runs before the first access to any static member, so the resource fields below are set
		/// by the time callers read them; a field listed below but not assigned here would stay
		/// null.
		/// </summary>
		static RestApiClient()
        {
            PlayerResource = new PlayerResource();
            EquipmentResource = new EquipmentResource();
            MechResource = new MechResource();
            SessionResource = new SessionResource();
            BattleResource = new BattleResource();
            FriendResource = new FriendResource();
            CommonResource = new CommonResource();
            QuestResource = new QuestResource();
            ClanResource = new ClanResource();
            LabResource = new LabResource();
			PurchaseResource = new PurchaseResource();
            ProposalResource = new ProposalResource();
            MatchMakingResource = new MatchMakingResource();
            DronResource = new DronResource();
            SettingsResource = new SettingsResource();
            CommunicationResource = new CommunicationResource();
            IdentityResource = new IdentityResource();
            SkinResource = new SkinResource();
            LeagueResource = new LeagueResource();
            ShareLinkResource = new ShareLinkResource();
            ReferralResource = new ReferralResource();
            TransactionResource = new TransactionResource();
            OfferResource = new OfferResource();
            ProductResource = new ProductResource();
            ShardsResource = new ShardsResource();
            ServerBalanceResource = new ServerBalanceResource();
            BuffShopResource = new BuffShopResource();
            DuelsResource = new DuelsResource();
        }

		public static PlayerResource PlayerResource;
		public static EquipmentResource EquipmentResource;
		public static MechResource MechResource;
		public static SessionResource SessionResource;
		public static BattleResource BattleResource;
		public static FriendResource FriendResource;
		public static CommonResource CommonResource;
		public static QuestResource QuestResource;
		public static ClanResource ClanResource;
		public static LabResource LabResource;
		public static PurchaseResource PurchaseResource;
        public static ProposalResource ProposalResource;
        public static MatchMakingResource MatchMakingResource;
        public static DronResource DronResource;
        public static SettingsResource SettingsResource;
        public static CommunicationResource CommunicationResource;
        public static IdentityResource IdentityResource;
        public static SkinResource SkinResource;
		public static LeagueResource LeagueResource;
		public static ShareLinkResource ShareLinkResource;
		public static ReferralResource ReferralResource;
        public static TransactionResource TransactionResource;
        public static OfferResource OfferResource;
        public static ProductResource ProductResource;
        public static ShardsResource ShardsResource;
        public static ServerBalanceResource ServerBalanceResource;
        public static DuelsResource DuelsResource;
        public static BuffShopResource BuffShopResource;

        /// <summary>
        /// The event is static and keeps every handler, and the object behind it, alive until it is
        /// removed, so each subscription should be paired with UnsubscribeFromResponse.
        /// </summary>
        public static void SubscribeToResponse(Action<AbstractMessage> action)
        {
            AbstractResource.OnResponse += action;
        }
        public static void UnsubscribeFromResponse(Action<AbstractMessage> action)
        {
            AbstractResource.OnResponse -= action;
        }
	}
}
