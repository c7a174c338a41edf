/*
 * Keeps a static list of server sale proposals, picks the current one and drives its lifecycle.
 * Proposal lists come from garage responses seen on the REST client or from an explicit Sync, and
 * both feed Apply. Apply prunes and merges the list, makes the first active promo current, may
 * open its popup and arms the timers. One coroutine expires the current promo after its countdown,
 * and another waits for the earliest future promo to start and then resyncs. State changes go out
 * as mail messages, and each promo type's viewed flag is kept in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using BattleMechs.Client;
using BattleMechs.Client.Message;

using Game.Core;
using Game.Mail;
using GameUI;

using UnityEngine;


public class PromoController : PausableController, IMailSubscriber<PurchaseRegisterSuccessMailMessage>, IMailSubscriber<WelcomeBonusMailMessage>
{
	/// <summary>
	/// Wraps one server proposal together with a state derived from its show window and from
	/// purchase or expiry.
	/// </summary>
	public class Promo
	{
		private ProposalMessage _info;
		private PromoState _state;
		
		public ProposalMessage Info {
			get { return _info; }
		}
		
		public bool IsViewed {
			// The flag is keyed by the proposal type, not its id, so all promos of one type share
			// it.
			get { return GetPromoIsViewed(Info.type);} 
			set
			{ 
				SetPromoIsViewed(Info.type, value);
			}
		}

		/// <summary>
		/// Every assignment posts a mail message, even when the value does not change; the
		/// non-active states also clear the persisted viewed flag, so Activate can open the popup
		/// again for a later promo of this type.
		/// </summary>
		public PromoState State {
			get { return _state; }
			set
			{
				_state = value;
				switch (value)
				{
					case PromoState.ACTIVE:
						MailMessenger.AddMessageToInbox(new ProposalActivateMailMessage(this));
						break;
					case PromoState.BOUGHT:
					case PromoState.EXPIRED:
					case PromoState.INACTIVE:
						MailMessenger.AddMessageToInbox(new ProposalDeactivateMailMessage(this));
						IsViewed = false;
						break;
				}
			}
		}

		public Promo(ProposalMessage info)
		{
			Apply(info);
		}

		public void Apply(ProposalMessage info)
		{
			_info = info;
			var curTime = ServerTimeUtils.currentServerTime;
			// && binds tighter than ||, so a promo is INACTIVE when its start time is now or
			// later, or when it has a non-zero end time that has passed. Otherwise it becomes
			// ACTIVE unless it was already EXPIRED or BOUGHT, which stick across re-applies; a new
			// Promo starts from the default ACTIVE value.
			if (info.playerStartShow >= curTime || info.playerEndShow <= curTime && info.playerEndShow != 0)
				State = PromoState.INACTIVE;
			
			else if (State != PromoState.EXPIRED && State != PromoState.BOUGHT)
				State = PromoState.ACTIVE;
		}


	    /// <summary>
	    /// Получить время в секундах сколько осталось до конца показа предложения
	    /// </summary>
	    /// <returns>
	    /// -1, если без таймера
	    /// 0 - нет оставшегося времени
	    /// > 0 - количество оставшихся секунд
	    /// </returns>
		public float GetCountdown()
		{
		    // Server times are in milliseconds and the result is in seconds: an end of 90000 with
		    // now at 30000 gives 60, an end already passed clamps to 0, and an end of zero or less
		    // means no timer.
		    if (_info.playerEndShow <= 0) 
		        return -1;
			
            float countDown = ((_info.playerEndShow - ServerTimeUtils.currentServerTime) / 1000);
		    return countDown > 0 ? countDown : 0;
		}
	}
	
	public enum PromoState
	{
		ACTIVE,
		INACTIVE,
		EXPIRED,
		BOUGHT
	}

	public const string SP_NO_CONTENT_TYPE = "NO_CONTENT";
	public const string SP_DRON_TYPE =  "DRON_GOLDMINER";
	public const string SP_MECH_TYPE = "MECH_CONTENT";
	public const string BIRTHDAY_OFFER_2017 = "WR_BIRTHDAY_OFFER";

	private const string _promoIsViewedKeyPostfix = "IsViewed";
	
	/// <summary>
	/// Static state shared by every controller instance: the last received list, the merged promos
	/// in server order, and the chosen current promo.
	/// </summary>
	private static List<ProposalMessage> _serverProposals = new List<ProposalMessage>();
	private static List<Promo> _promos = new List<Promo>();
	private static Promo _currentPromo = null;

	/// <summary>
	/// Expiry timer for the current promo and wait timer for the next future promo; each Start
	/// helper stops its old one first, so at most one of each runs per instance.
	/// </summary>
	private Coroutine _currentCoroutine;
	private Coroutine _nextPromoCoroutine;

	/// <summary>
	/// Extra seconds added after a countdown or a start time before the timers act.
	/// </summary>
	private const float DELAY = 3f;


	static Action<ProposalMessage> cbs;

	/// <summary>
	/// The timers are restarted from whatever static state an earlier instance left behind.
	/// </summary>
	public override void Begin()
	{
		base.Begin();
		RestApiClient.SubscribeToResponse(CheckProposals);

		MailMessenger.Subscribe<PurchaseRegisterSuccessMailMessage>(this);
		MailMessenger.Subscribe<WelcomeBonusMailMessage>(this);

		Player.playerReloadingEvent += OnPlayerReloading;
	
		StartCurrentPromoCoroutine();
		StartNextPromoCoroutine();
	}

	public override void End()
	{
		base.End();
		RestApiClient.UnsubscribeFromResponse(CheckProposals);

		MailMessenger.Unsubscribe<PurchaseRegisterSuccessMailMessage>(this);
		MailMessenger.Unsubscribe<WelcomeBonusMailMessage>(this);

		Player.playerReloadingEvent -= OnPlayerReloading;
		
		StopCurrentPromoCoroutine();
		StopNextPromoCoroutine();
	}
	
	public override void MailReceived(AppPauseMessage message)
	{
		// Resuming the app fetches the proposals again, so states are recomputed against the
		// current server time.
		if (!message.Pause)
			Sync();
	}


	private void StartCurrentPromoCoroutine()
	{
		StopCurrentPromoCoroutine();
		// Only promos with an end time, whose countdown is not -1, get an expiry timer.
		if (CurrentPromo != null && CurrentPromo.GetCountdown() > -1)
		{
			_currentCoroutine = ApplicationContext.CoroutineRunner.Start(DeactivateWithDelay(CurrentPromo));
		}
	}
	
	private void StopCurrentPromoCoroutine()
	{
		if (_currentCoroutine != null)
		{
			ApplicationContext.CoroutineRunner.Stop(_currentCoroutine);
			_currentCoroutine = null;
		}
	}
	
	private void StartNextPromoCoroutine()
	{
		StopNextPromoCoroutine();
		// The wait for a future promo runs only while nothing is current.
		if (CurrentPromo == null && _promos.Count > 0)
		{
			_nextPromoCoroutine = ApplicationContext.CoroutineRunner.Start(WaitForNextPromo());
		}
	}

	private void StopNextPromoCoroutine()
	{
		if (_nextPromoCoroutine != null)
		{
			ApplicationContext.CoroutineRunner.Stop(_nextPromoCoroutine);
			_nextPromoCoroutine = null;
		}
	}

	private void CheckProposals(AbstractMessage response)
	{
		// Any garage response carries the proposal list, so it is applied without a separate Sync
		// call.
		if (response is GarageMessage)
		{
			_serverProposals = ((GarageMessage)response).proposals;
			Apply(_serverProposals);
		}
	}

	private void OnPlayerReloading()
	{
		Sync();
	}

	public void MailReceived(PurchaseRegisterSuccessMailMessage message)
	{
		// A purchase whose SKU matches a promo marks it BOUGHT, which survives later Apply calls,
		// then drops it as current and resyncs; the message is marked read whether or not a promo
		// matched.
		var promo = FindPromoBySku(message.Product.Sku);
		if (promo != null)
		{
			promo.State = PromoState.BOUGHT;
			Deactivate(promo);
		}
		
		MailMessenger.MarkMessageAsRead(message);
	}
	
	public void OnPromoPopupViewed(Promo promo)
	{
		if (!promo.IsViewed)
		{
			promo.IsViewed = true;
		}
	}

	private void Apply(AllProposalsMessage allProposalsMessage)
	{
		_serverProposals = allProposalsMessage.proposals;
		Apply(_serverProposals);
	}

	/// <summary>
	/// Order matters: the pending wait is stopped, promos missing from the list are removed, the
	/// rest are updated in place or added, the current promo is chosen before Activate uses it, and
	/// the wait timer is rearmed from the new states. Existing promos are matched by ppId here,
	/// while removal compares id.
	/// </summary>
	void Apply(List<ProposalMessage> proposals)
	{
		StopNextPromoCoroutine();
		
		DeleteNotActualPromos(proposals);

		proposals.ForEach((proposal) =>
		{
			var existing = _promos.Find((p) => string.Equals(p.Info.ppId, proposal.ppId));
			if (existing != null)
				existing.Apply(proposal);
			else
				_promos.Add(new Promo(proposal));
		});
		
		SetupCurrentPromo();
		Activate();

		StartNextPromoCoroutine();
	}

	private void DeleteNotActualPromos(List<ProposalMessage> proposals)
	{
		// The index advances only when nothing is removed, since RemoveAt shifts the next element
		// into slot i. Removed promos are set INACTIVE first, so their deactivate message is still
		// posted.
		for (int i = 0; i < _promos.Count;)
		{
			var idx = proposals.Find((p) => p.id == _promos[i].Info.id);
			if (idx == null)
			{
				_promos[i].State = PromoState.INACTIVE;
				_promos.RemoveAt(i);
			}
			else
				i++;
		}
	}

	private IEnumerator WaitForNextPromo()
	{
		Promo nextPromo = null;

		foreach (Promo promo in _promos)
		{
			// Picks the inactive promo with the earliest start still in the future; on equal start
			// times the later one in the list wins.
			if (promo.State == PromoState.INACTIVE && promo.Info.playerStartShow >= ServerTimeUtils.currentServerTime)
			{
				if (nextPromo != null && nextPromo.Info.playerStartShow < promo.Info.playerStartShow)
					continue;
				
				nextPromo = promo;
			}
		}
		
		if (nextPromo != null)
		{
			// Example: a start 10000 ms ahead waits 10 + 3 = 13 seconds before resyncing.
			float TimeInSeconds = (nextPromo.Info.playerStartShow - ServerTimeUtils.currentServerTime) / 1000 + DELAY;
			yield return new WaitForSeconds(TimeInSeconds);
			Sync();
		}
	}
	
	private Promo FindCurrentPromoCandidate()
	{
		// Returns the first ACTIVE promo in list order, or null when there is none.
		for (var i = 0; i < _promos.Count; i++)
		{
			var promo = _promos[i];
			if (promo.State == PromoState.ACTIVE)
				return promo;
		}
		return null;
	}

	private void SetupCurrentPromo()
	{
		var candidate = FindCurrentPromoCandidate();
		if (_currentPromo != null)
		{
			// The current promo is kept while the first active one has the same id; otherwise the
			// old one is set INACTIVE, posting its deactivate message, and replaced, possibly by
			// null.
			if (candidate == null || !_currentPromo.Info.id.Equals(candidate.Info.id))
			{
				CurrentPromo.State = PromoState.INACTIVE;
				CurrentPromo = candidate;
			}
		}
		else
			CurrentPromo = candidate;
	}

	public void Sync()
	{
		Sync(null, null);
	}

  
	public void Sync(Action finishCallback, ErrorCallback onError)
	{
	    Action<AllProposalsMessage> syncCallback = delegate(AllProposalsMessage allProposalsMessage) {
	        Apply(allProposalsMessage);
	        if(finishCallback != null)
	            finishCallback();
	    };
		// On success the proposals go through Apply and then finishCallback; onError is handed to
		// the request unchanged.
		RestApiClient.ProposalResource.Active(syncCallback, onError);
	}

	private void Activate()
	{
		if (CurrentPromo == null) return;
		if (CurrentPromo.GetCountdown() >= 0)
		{
			StartCurrentPromoCoroutine();
		}
		// The popup opens automatically only for a non-promo offer that has not been viewed;
		// OnPromoClick marks it viewed, so later syncs do not reopen it until a non-active state
		// clears the flag.
		if (!CurrentPromo.IsViewed && !CurrentPromo.Info.isPromo)
		{
			OnPromoClick(CurrentPromo);
		}
	}

	void Deactivate(Promo promo)
	{
		// Clears the current promo only when the ids match, then resyncs so the next active promo
		// can become current.
		StopCurrentPromoCoroutine();
		if (_currentPromo != null && _currentPromo.Info.id.Equals(promo.Info.id))
			CurrentPromo = null;
		Sync();
	}

	void OnPromoClick(Promo promo)
	{
		// Types other than the three below open no popup but are still marked viewed.
		OnPromoPopupViewed(promo);

		//определяем что это за промо и показываем соответсвующий попап
		if(promo.Info.type.Equals(SP_MECH_TYPE))
			MechStarterPopup.Create(promo);
		else if (promo.Info.type.Equals(SP_NO_CONTENT_TYPE))
			DronStarterPopup.Create(promo);
		else if (promo.Info.type.Equals(SP_DRON_TYPE))
			DronSalePopup.Create(promo);
		
	}

	IEnumerator DeactivateWithDelay(Promo promo)
	{
		// A countdown already at 0 still waits DELAY seconds; EXPIRED is set before Deactivate, so
		// the following Apply keeps it from turning ACTIVE again.
		yield return new WaitForSeconds(promo.GetCountdown() + DELAY);
		promo.State = PromoState.EXPIRED;
		Deactivate(promo);
	}

	private Promo FindPromoById(string id)
	{
		foreach (Promo promo in _promos)
		{
			if (promo.Info.id.Equals(id))
				return promo;
		}
		return null;
	}

	private Promo FindPromoBySku(string sku)
	{
		// A null or empty SKU never matches; otherwise the first promo with an equal sku is
		// returned.
		if (string.IsNullOrEmpty(sku))
			return null;

		foreach (var promo in _promos)
		{
			if (sku.Equals(promo.Info.sku))
			{
				return promo;
			}
		}
		return null;
	}

	public Promo CurrentPromo
	{
		get { return _currentPromo; }
		private set
		{ 
			// The change message is posted only when the reference differs, so reassigning the
			// same promo posts nothing.
			if( _currentPromo != value)
			{
				_currentPromo = value;
				MailMessenger.AddMessageToInbox(new CurrentPromoChangedMailMessage(_currentPromo));
			}
		}
	}


	public void MailReceived(WelcomeBonusMailMessage message)
	{
		// The message is marked processed before the popup is created.
		MailMessenger.MarkMessageIsProcessed(message, true);
		WelcomeBonusCustom.Create(message);
	}

	public static void SetPromoIsViewed(string PromoId, bool isViewed)
	{
		// false deletes the key rather than storing 0, and GetPromoIsViewed then falls back to its
		// default of 0; every change is saved at once.
		if (isViewed)
		{
			PlayerPrefs.SetInt(PromoId + _promoIsViewedKeyPostfix, 1);
		}
		else
		{
			PlayerPrefs.DeleteKey(PromoId + _promoIsViewedKeyPostfix);
		}
		PlayerPrefs.Save();
	}
	
	public static bool GetPromoIsViewed(string PromoId)
	{
		return PlayerPrefs.GetInt(PromoId + _promoIsViewedKeyPostfix, 0) != 0;
	}
}
