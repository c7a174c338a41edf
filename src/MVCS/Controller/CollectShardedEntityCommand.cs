/*
 * Turns a completed shard set into its entity. It shows the loading splash, then buys the shard's
 * first entity either as a mech or as equipment. On success it withdraws the spent shards from the
 * wallet and shows the purchase popup. On failure it hides the splash and calls _onComplete.
 * _onComplete runs on both paths; on success it runs only when the popup closes.
 */
namespace MVCS.Controller {
	using System;
	using Solvovel.App.MVCS.Commands;
	using Zenject;
	using InjectAttribute = Zenject.InjectAttribute;
	using GameUI;
	using Game.Core;
	using Game.Shards;
	using Services;
    using Services.Player;

    public class CollectShardedEntityCommand : ICommand {
		[Inject]
		private ShardEntityMapInfo _shard;
		[Inject]
		private string _source;
		[Inject]
		private Action _onComplete;
		[Inject]
		private IScreenManager _screenManager;
        [Inject]
		private IWalletService _wallet;

		public void Execute() {
			_screenManager.ChangeLoadingSplashVisibility(true);
			
			var firstEntityId = _shard.FirstEntityClassId;
			var failed = false;
			if (PlayerContext.ShardsService.IsMechShard(_shard)) {
				// BuyMech returns false when the purchase fails outright. In that case failed is
				// set and the failure handler runs below. The equipment branch reports its outcome
				// only through the two callbacks.
				failed = !MenuContext.Mechs.BuyMech(new MechFullInfo(firstEntityId, 1, 1, string.Empty), -1, _source, OperationFailedHandler, CollectingSuccessHandler);
			} 
			else {
				MenuContext.Equipments.BuyItem(null, -1, new EquipmentFullInfo(firstEntityId, 1, 1), _source, OperationFailedHandler, CollectingSuccessHandler);
			}

			if (failed) {
				OperationFailedHandler();
			}
		}

		/// <summary>
		/// Hides the splash and runs the completion callback at once, with nothing withdrawn.
		/// </summary>
		void OperationFailedHandler()
		{
			_screenManager.ChangeLoadingSplashVisibility(false);
			_onComplete.Invoke();
		}

		/// <summary>
		/// The shards are spent as generic currency keyed by the shard id, for the amount required
		/// for the first entity. The splash is hidden before the popup opens, and _onComplete is
		/// deferred to its close.
		/// </summary>
		void CollectingSuccessHandler()
		{
			var currencyType = Price.CurrencyType.Generic(_shard.ShardId);
			var requiredCount = _shard.GetRequiredCount(_shard.FirstEntityClassId);
			var currencyCount = new CurrencyCount(currencyType, requiredCount);
			_wallet.Withdraw(currencyCount);
			
			_screenManager.ChangeLoadingSplashVisibility(false);
			ShardsRobotPurchasedPopup.Create(_shard.FirstEntityClassId).SetOnClose(_onComplete);
		}
    }
}
