/*
 * Tracks in-match resurrection balances in hard currency and tokens, and walks a price progression
 * from the config so each resurrection costs the next step. Init enables the service once with a
 * config and starting balances, subscribes to the match's resurrection event and moves to the
 * first step. Each event spends tokens if affordable, else hard currency, signals the negative
 * change and advances. RegisterKill replaces the token balance with the given count and signals
 * the difference.
 */
using System.Collections.Generic;
using BattleMechs.Client.Game;
using Game.Logs;
using Game.Match;
using JetBrains.Annotations;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Game.Core
{
	public class ResurrectionService : Service
	{
		private readonly SubLogger _logger = LoggersRepository.Get(typeof(ResurrectionService));
		
		private ResurrectionConfig _resurrectionConfig;

		public readonly Signal OnResurrectionServiceEnabled = new Signal();
		public readonly Signal<long, long> OnResurrectionCurrencyCountChanged = new Signal<long, long>();
		public readonly Signal<MechDataWrapper, long, long> OnMechResurrected = new Signal<MechDataWrapper, long, long>();

		/// <summary>
		/// List&lt;T&gt;.Enumerator is a struct kept in this field, so MoveNext advances the stored
		/// copy; Current is null before Init and after the last step, which makes every price check
		/// fail.
		/// </summary>
		private List<ResurrectionProgressionStep>.Enumerator _resurrectionCost;

		public long HardCurrency { get; private set; }
		public long ResurrectionToken { get; private set; }
		
		public override void End()
		{
			if (Match.Match.instance != null)
				Match.Match.instance.OnMechResurrected -= OnResurrect;

			base.End();
		}

		public bool IsEnabled
		{
			get { return _resurrectionConfig != null; }
		}

		public enum MatchCurrencyType
		{
			Gold,
			Token,
		}

		public bool CanResurrectForHard()
		{
			// A price above zero means that currency is accepted at the current step.
			return _resurrectionCost.Current != null && _resurrectionCost.Current.PriceInHard > 0;
		}

		public bool CanResurrectForTokens()
		{
			return _resurrectionCost.Current != null && _resurrectionCost.Current.PriceInToken > 0;
		}

		public long GetHardResurrectionPrice()
		{
			return _resurrectionCost.Current != null ? _resurrectionCost.Current.PriceInHard : 0;
		}

		public long GetTokenResurrectionPrice()
		{
			// With no step the price is long.MaxValue, so no balance can cover it.
			return _resurrectionCost.Current != null ? _resurrectionCost.Current.PriceInToken : long.MaxValue;
		}

		public long GetRessurectionCurrency(MatchCurrencyType currencyType)
		{
			return currencyType == MatchCurrencyType.Gold ? HardCurrency : ResurrectionToken;
		}

		public bool IsEnabledForCurrency(MatchCurrencyType currencyType)
		{
			if (currencyType == MatchCurrencyType.Token)
			{
				return IsEnabled && MatchContext.ResurrectionService.CanResurrectForTokens();
			}

			if (currencyType == MatchCurrencyType.Gold)
			{
				return IsEnabled && MatchContext.ResurrectionService.CanResurrectForHard();
			}
			
			return false;
		}

		public bool IsLowByType(MatchCurrencyType currencyType)
		{
			return currencyType == MatchCurrencyType.Gold ? IsLowHard() : IsLowToken();
		}

		public void Init([NotNull] ResurrectionConfig resurrectionConfig, long hardCurrency, long tokens)
		{
			// A second Init while enabled is ignored.
			if(IsEnabled || resurrectionConfig == null)
				return;
			Match.Match.instance.OnMechResurrected += OnResurrect;

			_resurrectionConfig = resurrectionConfig;

			HardCurrency = hardCurrency;
			ResurrectionToken = tokens;
			_resurrectionCost = _resurrectionConfig.ResurrectionProgression.GetEnumerator();
			_resurrectionCost.MoveNext();

			OnResurrectionServiceEnabled.Dispatch();
		}

		public void RegisterKill(int attackerViewId, short resurrectionTokensCount)
		{
			// -1 means no attacker view and always counts; otherwise only kills by a view this
			// client owns update the balance.
			if (attackerViewId != -1)
			{
				var attackerView = PhotonView.Find(attackerViewId);
				if (attackerView == null || !attackerView.isMine)
					return;
			}
			
			// The delta is taken against the old balance: 3 tokens held and a count of 5 dispatch
			// (2, 0), tokens first.
			var delta = resurrectionTokensCount - ResurrectionToken;
			ResurrectionToken = resurrectionTokensCount;
			OnResurrectionCurrencyCountChanged.Dispatch(delta, 0);
		}

		public bool CanResurrect()
		{
			return IsEnabled && (HaveEnoughHard() || HaveEnoughTokens());
		}

		public bool IsLowToken()
		{
			// Low only when the price can't be covered and a broken mech exists.
			return !HaveEnoughTokens() && SpawnPanelUtilities.HasBrokenMechs();
		}

		public bool IsLowHard()
		{
			return !HaveEnoughHard() && SpawnPanelUtilities.HasBrokenMechs();
		}

		public bool HaveEnoughTokens()
		{
			if (!CanResurrectForTokens())
				return false;

			var step = _resurrectionCost.Current;
			return step != null && step.PriceInToken <= ResurrectionToken;
		}

		public bool HaveEnoughHard()
		{
			if (!CanResurrectForHard())
				return false;

			var step = _resurrectionCost.Current;
			return step != null && step.PriceInHard <= HardCurrency;
		}

		private void OnResurrect(MechDataWrapper resurrectedMech)
		{
			// Tokens take priority. E.g. a step costing 2 tokens or 50 hard, with 3 tokens held,
			// leaves 1 token, dispatches (-2, 0) and moves to the next step.
			if (HaveEnoughTokens())
			{
				ResurrectionToken -= _resurrectionCost.Current.PriceInToken;
				var change = _resurrectionCost.Current.PriceInToken * -1;
				OnResurrectionCurrencyCountChanged.Dispatch(change, 0);
				OnMechResurrected.Dispatch(resurrectedMech, change, 0);
				// Advancing after the dispatches lets listeners still read the step just paid for.
				_resurrectionCost.MoveNext();
			}
			else if (HaveEnoughHard())
			{
				HardCurrency -= _resurrectionCost.Current.PriceInHard;
				var change = _resurrectionCost.Current.PriceInHard * -1;
				OnResurrectionCurrencyCountChanged.Dispatch(0, change);
				OnMechResurrected.Dispatch(resurrectedMech, 0, change);
				_resurrectionCost.MoveNext();
			}
		}
	}
}
