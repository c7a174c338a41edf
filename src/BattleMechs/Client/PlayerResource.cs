/*
 * Client calls for the server's player endpoints: creating and renaming the player, reading
 * profiles, buying slots, converting and pricing currency, clan invites and requests, push
 * registration and a few settings. Most methods post or get through the base class helpers. The
 * clan, support and multi-store lookups instead send a typed request through
 * ApplicationContext.HangarClient with a full 'v1/...' path. Several success handlers unwrap the
 * reply first, so callers receive an id, a count or a dictionary instead of the response bean.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Players;
using BattleMechs.Client.Api.V1.Support;
using Game.Core;
using Game.Network;
using BattleMechs.Client.Message.Player;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Config;
using RestClient;
using RSG;

namespace BattleMechs.Client
{
	public class PlayerResource : AbstractResource
	{
		public PlayerResource() : base("player")
		{
		}

		public Holder CreateNew(string name, bool eulaChecked, Action<string> action, ErrorCallback onError)
		{
			const string RESOURCE = "v1/create";

			var msg = new CreatePlayerMessage
			{
				name = name,
				EulaChecked = eulaChecked
			};

			// On success the returned id is stored in PlayerId before the caller's action runs, so
			// code inside the action already sees the new player id.
			return DoPost<BeanWithId, EulaAcceptMessage>(RESOURCE, msg, bean =>
			{
				PlayerId = bean.id;
				action(bean.id);
			}, onError);
		}

		public Holder CheckName(string name, Action<RenameResponse> action, ErrorCallback onError)
		{
			return DoPost("checkname", new BeanWithName(name), action, onError);
		}

		public Holder Rename(string name, Action<RenameResponse> action, ErrorCallback onError)
		{
			return DoPost("renameuniq", new BeanWithName(name), action, onError);
		}

		public Holder FullInfo(Action<FullPlayer> action, ErrorCallback onError)
		{
			// This form fetches the current player.
			return DoGet("fullinfo", null, action, onError);
		}

		/// <summary>
		/// Same request as the parameterless form, with the player id added as an extra path
		/// segment.
		/// </summary>
		public Holder FullInfo(string playerId, Action<FullPlayer> action, ErrorCallback onError)
		{
			return DoGet("fullinfo/" + playerId, null, action, onError);
		}

		public Holder LightInfo(Action<FullPlayer> action, ErrorCallback onError)
		{
			return DoGet("lightinfo", null, action, onError);
		}

		public Holder LightInfo(string playerId, Action<FullPlayer> action, ErrorCallback onError)
		{
			return DoGet("lightinfo/" + playerId, null, action, onError);
		}

		public Holder AddSystemSlot(Action<int> action, ErrorCallback onError)
		{
			// Only the reply's currentCount is passed on, so the action receives the slot count
			// the server reports rather than the response bean.
			return DoPost("addspecializationslot", null, (AddSlotResponse bean) => action(bean.currentCount), onError);
		}

		public Holder Push(Action action, ErrorCallback onError)
		{
			return DoPost("pushtest", new object(), action, onError);
		}

		public Holder AttachPushId(string pushId, string locale, Action action, ErrorCallback onError)
		{
			var bean = new AttachPushMessage()
			{
				pushId = pushId,
				locale = locale,
				store = Store.ToString()
			};
			return DoPost("pushid", bean, action, onError);
		}

		public Holder BuyHangarSlot(int number, Action<int> action, ErrorCallback onError)
		{
			// Like AddSystemSlot, this unwraps currentCount; BuyHangarSlotV2 below posts the same
			// body to another endpoint and passes on the whole wallet state instead.
			return DoPost("buyhangarslot", new BeanWithInt(number), (AddSlotResponse bean) => action(bean.currentCount), onError);
		}

		public Holder BuyHangarSlotV2(int number, Action<PlayerWalletState> action, ErrorCallback onError)
		{
			return DoPost("buyhangarslot_v2", new BeanWithInt(number), action, onError);
		}

		public Holder BuyHangarSet(int number, Action<PlayerWalletState> action, ErrorCallback onError)
		{
			return DoPost("buyhangarpreset", new BeanWithInt(number), action, onError);
		}

		public Holder Upgrades(Action<Collection<UpgradeResponse>> action, ErrorCallback onError)
		{
			return DoGet("upgrades", action, onError);
		}

		public Holder VerifyPurchase(string transactionReceipt, Action<Message.VerifyPurchaseResponse> action, ErrorCallback onError)
		{
			return DoPost("verifypurchase", new BeanWithId(transactionReceipt), action, onError);
		}

		public Holder VerifyPurchase(string transactionReceipt, string battleId, Action<Message.VerifyPurchaseResponse> action, ErrorCallback onError)
		{
			// This overload goes to verifypremium and sends the battle id along with the receipt.
			return DoPost("verifypremium", new VerifyPremium(transactionReceipt, battleId), action, onError);
		}

		public Holder AcceptABTest(Action<Message.VerifyPurchaseResponse> action, ErrorCallback onError)
		{
			return DoPost("acceptabtest", new object(), action, onError);
		}
			
		public Holder Convert(long soft, string reason, string source, Action<Message.VerifyPurchaseResponse> action, ErrorCallback onError)	
		{ 
			// A null or empty source falls back to the name of the screen type currently shown,
			// read through MenuContext, so a current screen must exist when the call is made.
			source = string.IsNullOrEmpty(source) ? MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.ScreenType.ToString() : source;
			// The amount becomes part of the path, e.g. soft 500 posts to convert/500, while the
			// body carries reason and source.
			return DoPost("convert/" + soft, BeanWithId.getMessage(reason, source), action, onError);
		}

		public Holder ConvertInfluence(long influence, string reason, string source, Action<Message.VerifyPurchaseResponse> action, ErrorCallback onError)
		{
			// Same source fallback as Convert; the amount goes after convert/influence/.
			source = string.IsNullOrEmpty(source) ? MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.ScreenType.ToString() : source;
			return DoPost("convert/influence/" + influence, BeanWithId.getMessage(reason, source), action,
				onError);
		}

		public Holder Price(long soft, Action<int> action, ErrorCallback onError)
		{
			// The long amount is sent as a string parameter, and only the reply's int value is
			// passed on.
			return DoGet("price", soft + "", (IntBean a) => action(a.value), onError);
		}

		public Holder PriceInfluence(long influence, Action<int> action, ErrorCallback onError)
		{
			return DoGet("price/influence", influence + "", (IntBean a) => action(a.value), onError);
		}

		public Holder PricesInfluence(List<int> influence, Action<Dictionary<int, int>> action, ErrorCallback onError)
		{
			// A null influence list throws here, before any request is sent.
			var message = new IntList { ints = influence.ToArray() };
			return DoPost("prices/influence", message, (PricesResponseMessage a) =>
			{
				var result = new Dictionary<int, int>();
				foreach (var price in a.prices)
				{
					// Dictionary.Add throws if the reply repeats a key, so each amount may appear
					// only once in the server's prices.
					result.Add(price.key, price.value);
				}
				action(result);
			}, onError);
		}

		public Holder toggleLockChangeTarget(bool value, Action<HUDMessage> onSuccess, ErrorCallback onError)
		{
			var message = new HUDMessage();
			// The HUD update holds just one boolean, named lockOnTarget.
			message.BooleanConfig = new Collection<HUDMessageParamBoolean>
			{
				new HUDMessageParamBoolean
				{
					Name = "lockOnTarget",
					Value = value
				}
			};
			return DoPost("hud/update", message, onSuccess, onError);
		}

		public Holder FinishTutorial(Action<FullPlayer> onOk, ErrorCallback onError)
		{
			return DoPost("finishtutorial", new object(), onOk, onError);
		}

		public Holder PlayerViewInfo(string playerId, Action<PlayerViewMessage> onOk, ErrorCallback onError)
		{
			return DoGet("viewinfo/" + playerId, onOk, onError);
		}
			
		public Holder BankConvert(long soft, string reason, string source, Action<Message.VerifyPurchaseResponse> action, ErrorCallback onError)	
		{ 
			// Same source fallback as Convert, but posts under bank/convert/.
			source = string.IsNullOrEmpty(source) ? MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.ScreenType.ToString() : source;
			return DoPost("bank/convert/" + soft, BeanWithId.getMessage(reason, source), action, onError);
		}

		public Holder BankPrice(long soft, Action<int> action, ErrorCallback onError)
		{
			return DoGet("bank/price", soft + "", (IntBean a) => action(a.value), onError);
		}

		public Holder GetInvitesToClan(int start, int end, Action<GetPlayerInvitesToClanResponse> onSuccess,
			ErrorCallback onError)
		{
			// start and end become the Window that pages the invite list.
			var invitesToClan = new GetPlayerInvitesToClanQuery
			{
				Window = new Client.Api.Window(start, end)
			};

			// This goes through HangarClient with its own 'v1/player/...' path instead of the base
			// class helpers, as do the clan request methods below.
			return ApplicationContext.HangarClient.Request("v1/player/invites", invitesToClan, onSuccess,
				onError);
		}

		public Holder GetRequestsToClan(int start, int end, Action<GetPlayerRequestsToClanResponse> onSuccess,
			ErrorCallback onError)
		{
			var requestsToClan = new GetPlayerRequestsToClanQuery
			{
				Window = new Client.Api.Window(start, end)
			};

			return ApplicationContext.HangarClient.Request("v1/player/requests", requestsToClan, onSuccess,
				onError);
		}

		public Holder AcceptInviteToClan(long clanId, string source,
			Action<AcceptInviteToClanResponse> onSuccess, ErrorCallback onError)
		{
			var command = new AcceptInviteToClanCommand
			{
				ClanId = clanId,
				Source = source
			};

			return ApplicationContext.HangarClient.Request("v1/player/accept-invite", command, onSuccess,
				onError);
		}

		public Holder RejectInviteToClan(long clanId, string source,
			Action onSuccess, ErrorCallback onError)
		{
			var command = new RejectInviteToClanCommand
			{
				ClanId = clanId,
				Source = source
			};

			return ApplicationContext.HangarClient.Request("v1/player/reject-invite", command, onSuccess,
				onError);
		}

		public Holder AddReferralLink(string link, Action onOk, ErrorCallback onError)
		{
			// The link travels in the id field of a BeanWithId.
			var message = new BeanWithId();
			message.id = link;
			return DoPost("addreferralurl", message, onOk, onError);
		}

		public Holder RequestSupportMeta(Action<GetPlayerSupportInfoResponse> onSuccess, ErrorCallback onError)
		{
			var command = new GetPlayerSupportInfoCommand();

			return ApplicationContext.HangarClient.Request("v1/support/info", command, onSuccess, onError);
		}

		public Holder GetPlayerInfoMutiStore(string id, string store, Action<PlayerViewMessage> onComplete, ErrorCallback onFail)
		{
			var req = new GetPlayerInfoMultiStoreRequest();
			// The request asks for exactly one player, so the reply is expected to hold exactly
			// one profile.
			req.Players = new List<GetPlayerInfoMultiStoreRequest.Player>(1);
			req.Players.Add(new GetPlayerInfoMultiStoreRequest.Player { Id = id, Store = store });

			return ApplicationContext.HangarClient.Request<ViewInfoResponse>("v1/player/view-info", req,
				result =>
				{
					// Any other profile count is reported through onFail with status 200,
					// internalServerError and no error message, so onComplete runs only for a
					// single profile.
					if (result.profiles.Count != 1)
					{
						onFail(200, ResponseError.internalServerError, null);
						return;
					}
					onComplete(result.profiles[0]);
				}, onFail);
		}

		public Holder Subscribe(Action<BeanWithId> action, ErrorCallback onError)
		{
			return DoPost("subscription", new object(), action, onError);
		}

		public Holder SetCountry(string country, Action onSuccess, ErrorCallback onError)
		{
			// The country value is sent in the name field.
			return DoPost("country-flag", new BeanWithName {name = country}, onSuccess, onError);
		}
	}
}
