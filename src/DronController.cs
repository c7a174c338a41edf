/*
 * Tracks the player's drones from server data and moves each one through DronState, posting a
 * DronMailMessage to the inbox whenever a drone's state is assigned. Server lists arrive through
 * Apply, either from garage responses caught by CheckDronsInfos or from the request Sync sends.
 * Apply reconciles the static drone list, replays pending reward mail and then picks the current
 * drone. Picking the current drone restarts two timers; once the end time or next reward time plus
 * DELAY has passed, they change the drone's state and call Sync again. Reward mail moves a drone
 * to REWARD_READY_TO_GET, and RewardCollected marks that mail read before the drone returns to
 * IN_FIND or INACTIVE.
 */
using UnityEngine;
using System.Collections;
using BattleMechs.Client.Message;
using System.Collections.Generic;
using Game.Mail;
using BattleMechs.Client.Message.Arbitration;
using BattleMechs.Client;
using Game.Core;
using System;

public class DronController : Service, IMailSubscriber<ProposalDeactivateMailMessage>, IMailSubscriber<RewardMailMessage>, IMailSubscriber<PurchaseRegisterSuccessMailMessage>
{
    #region CONST
    public const string DRON_GOLDMINER_ID = "DRON_GOLDMINER";
    /// <summary>
    /// FindCurrentDronCandidate skips INACTIVE and EXPIRED, so a drone in any other state can
    /// become current.
    /// </summary>
    public enum DronState
    {
        INACTIVE,
        IN_FIND,
        REWARD_FOUND,
        REWARD_READY_TO_GET,
        REWARD_COLLECTING_IN_PROGRESS,
        REWARD_COLLECTED,
        EXPIRED
    }

    /// <summary>
    /// Seconds added to both timers beyond their countdowns, e.g. a 10 second countdown waits 13
    /// seconds.
    /// </summary>
    private const float DELAY = 3f;

    #endregion

    #region fields and properties

    /// <summary>
    /// Static like _drons and _currentDron, so drone state outlives the End and Begin of any one
    /// controller instance.
    /// </summary>
    static List<DronInfoMessage> _serverDronsInfos = new List<DronInfoMessage>();

    private static Dron _currentDron;
    public Dron CurrentDron { get { return _currentDron; } }

    /// <summary>
    /// Handles from the shared coroutine runner; StopCoroutines stops and clears them before new
    /// ones start.
    /// </summary>
    private Coroutine _dronEndCoroutine;
    private Coroutine _dronRewardCoroutine;
    private static List<Dron> _drons = new List<Dron>();
    /// <summary>
    /// Pending Sync request; cleared when the response arrives and released in End.
    /// </summary>
    Holder _syncHolder = null;
    #endregion

    #region Serivce

    public override void Begin()
    {
        SubscribeToEvents();
        StartCoroutines();
    }

    public override void End()
    {
        Holder.SafeRelease(ref _syncHolder);
        UnsubscribeFromEvents();
        StopCoroutines();
    }

    #endregion

    #region Public methods


    private void StartCoroutines()
    {
        // Stopping first means each call replaces the timers instead of adding to them.
        StopCoroutines();

        // A timer starts only while its countdown is above zero, so a drone already past its end
        // time gets no end timer.
        if (CurrentDron != null && CurrentDron.GetCountdown() > 0)
        {
            _dronEndCoroutine = ApplicationContext.CoroutineRunner.Start(DronEndCoroutine(CurrentDron));
        }

        if (CurrentDron != null && CurrentDron.GetNextRewardCountdown() > 0)
        {
            _dronRewardCoroutine = ApplicationContext.CoroutineRunner.Start(DronRewardCoroutine(CurrentDron));
        }
    }

    private void StopCoroutines()
    {
        if (_dronEndCoroutine != null)
        {
            ApplicationContext.CoroutineRunner.Stop(_dronEndCoroutine);
            _dronEndCoroutine = null;
        }

        if (_dronRewardCoroutine != null)
        {
            ApplicationContext.CoroutineRunner.Stop(_dronRewardCoroutine);
            _dronRewardCoroutine = null;
        }
    }

    /// <summary>
    /// Runs for every REST response; only a GarageMessage carries drone info, and other responses
    /// are ignored.
    /// </summary>
    private void CheckDronsInfos(AbstractMessage response)
    {
        if (response is GarageMessage)
        {
            _serverDronsInfos = (response as GarageMessage).dronInfoMessage;
            Apply(_serverDronsInfos);
        }
    }

    public void Apply(AllDronsInfoMessage message)
    {
        Apply(message.drons);
    }

    public void Apply(List<DronInfoMessage> list)
    {
        // Order matters: stale drones go first, then known ids are updated in place so their
        // stored reward mail and state survive, and new ids get a Dron starting in IN_FIND.
        DeleteNotActualDrons(list);

        for (int i = 0; i < list.Count; i++)
        {
            DronInfoMessage serverDron = list[i];
            Dron dron = FindDronById(serverDron.id);
            if (dron != null)
                dron.Apply(serverDron);
            else
                _drons.Add(new Dron(serverDron));
        }

        // Reward mail still in the messenger is replayed so that drones rebuilt from server data
        // regain their reward. Each replay also calls SetupCurrentDron, so selection and timers
        // can run several times in one Apply.
        IEnumerable<RewardMailMessage> messageQueue = MailMessenger.FindMessages<RewardMailMessage>();
        foreach (var message in messageQueue)
        {
            MailReceived(message);
        }

        SetupCurrentDron();
    }

    /// <summary>
    /// Deactivates and removes each drone whose id is absent from the server list; an empty list
    /// removes them all. The index advances only when a drone is kept, because RemoveAt shifts the
    /// next drone into slot i.
    /// </summary>
    private void DeleteNotActualDrons(List<DronInfoMessage> list)
    {
        for (int i = 0; i < _drons.Count;)
        {
            DronInfoMessage actualDron = list.Find(d => d.id == _drons[i].Info.id);
            if (actualDron == null)
            {
                _drons[i].Deactivate();
                _drons.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }

    private Dron FindCurrentDronCandidate()
    {
        for (int i = 0; i < _drons.Count; i++)
        {
            Dron dron = _drons[i];
            if (dron.State != DronState.INACTIVE &&
                dron.State != DronState.EXPIRED)
            {
                return dron;
            }
        }

        return null;
    }

    /// <summary>
    /// The old current drone is deactivated only when the candidate is missing or has another id; a
    /// candidate with the same id keeps the existing object. Activate runs in every case, even when
    /// the current drone is null.
    /// </summary>
    private void SetupCurrentDron()
    {
        Dron newCandidate = FindCurrentDronCandidate();

        if (_currentDron != null)
        {
            if (newCandidate == null || !_currentDron.Info.id.Equals(newCandidate.Info.id))
            {
                _currentDron.Deactivate();

                _currentDron = newCandidate;
            }
        }
        else
            _currentDron = newCandidate;

        Activate();
    }

    /// <summary>
    /// Only the success path clears _syncHolder; it applies the active drones and then reloads the
    /// player's light info.
    /// </summary>
    public void Sync()
    {
        _syncHolder = RestApiClient.DronResource.Active(
            (AllDronsInfoMessage message) =>
            {
                _syncHolder = null;
                this.Apply(message);

                Player.LoadLightInfo();
            },
            null);
    }

    #endregion

    #region interface

    /// <summary>
    /// Ignored when no drone has the mail's id; otherwise the drone becomes ready, unless it is
    /// collecting or expired, and the current drone is chosen again.
    /// </summary>
    public void MailReceived(RewardMailMessage mailMessage)
    {
        Dron dron = FindDronById(mailMessage.DronId);
        if (dron != null)
        {
            dron.ToRewardReadyToGet(mailMessage);
            SetupCurrentDron();
        }
    }

    public void MailReceived(ProposalDeactivateMailMessage mailMessage)
    {
        // Only a deactivated proposal whose reward names a drone type triggers a Sync.
        if (!string.IsNullOrEmpty(mailMessage.Promo.Info.reward.dronType))
        {
            Sync();
        }
    }

    public void MailReceived(PurchaseRegisterSuccessMailMessage mailMessage)
    {
        // A starter pack purchase triggers a Sync and its mail is marked read here; other products
        // are left alone.
        if (mailMessage.Product.Type == "STARTER_PACK")
        {
            Sync();
            MailMessenger.MarkMessageAsRead(mailMessage);
        }
    }

    /// <summary>
    /// Neither callback runs when the id is unknown or the drone holds no reward mail. After a
    /// successful collection, Sync refreshes the drone data.
    /// </summary>
    public void RewardCollected(string dronId, Action OnSuccess, Action OnError)
    {
        Dron dron = FindDronById(dronId);
        if (dron != null)
        {
            dron.ToRewardCollected(
                () =>
                {
                    if (OnSuccess != null)
                        OnSuccess();

                    Sync();
                }
                , OnError);
        }
    }

    #endregion

    #region Private methods

    private void SubscribeToEvents()
    {
        MailMessenger.Subscribe<RewardMailMessage>(this);
        MailMessenger.Subscribe<ProposalDeactivateMailMessage>(this);
        MailMessenger.Subscribe<PurchaseRegisterSuccessMailMessage>(this);
        Player.playerReloadingEvent += OnPlayerReloading;

        RestApiClient.SubscribeToResponse(CheckDronsInfos);
    }

    private void UnsubscribeFromEvents()
    {
        MailMessenger.Unsubscribe<RewardMailMessage>(this);
        MailMessenger.Unsubscribe<ProposalDeactivateMailMessage>(this);
        MailMessenger.Unsubscribe<PurchaseRegisterSuccessMailMessage>(this);
        Player.playerReloadingEvent -= OnPlayerReloading;

        RestApiClient.UnsubscribeFromResponse(CheckDronsInfos);
    }

    private void OnPlayerReloading()
    {
        Sync();
    }

    /// <summary>
    /// Also public: callers get the timers restarted and a DronMailMessage for CurrentDron, which
    /// may be null.
    /// </summary>
    public void Activate()
    {
        StartCoroutines();
        MailMessenger.AddMessageToInbox(new DronMailMessage(CurrentDron));
    }

    /// <summary>
    /// The wait is computed once, from the countdown when the timer starts plus DELAY. The drone is
    /// then marked EXPIRED and a Sync pulls fresh server data.
    /// </summary>
    private IEnumerator DronEndCoroutine(Dron dron)
    {
        if (dron != null)
        {
            yield return new WaitForSeconds(dron.GetCountdown() + DELAY);

            dron.ToExpired();
            Sync();
        }
    }

    private IEnumerator DronRewardCoroutine(Dron dron)
    {
        if (dron != null)
        {
            // If reward mail has already arrived, ToRewardFound goes straight to
            // REWARD_READY_TO_GET.
            yield return new WaitForSeconds(dron.GetNextRewardCountdown() + DELAY);

            dron.ToRewardFound();
            Sync();
        }
    }

    /// <summary>
    /// Linear scan comparing Info.id with Equals; returns the first match or null.
    /// </summary>
    public Dron FindDronById(string dronId)
    {
        foreach (Dron dron in _drons)
        {
            if (dron.Info.id.Equals(dronId))
                return dron;
        }

        return null;
    }

    #endregion

    public class Dron
    {
        private DronInfoMessage _info;
        private RewardMailMessage _rewardMessage = null;

        private DronState _state;
        /// <summary>
        /// Every assignment posts a DronMailMessage, even one that sets the same value.
        /// </summary>
        public DronState State
        {
            get { return _state; }
            private set
            {
                _state = value;
                MailMessenger.AddMessageToInbox(new DronMailMessage(this));
            }
        }

        public DronInfoMessage Info { get { return _info; } }

        public Dron(DronInfoMessage info)
        {
            // Starts IN_FIND; Apply then switches it to EXPIRED or INACTIVE when the server data
            // calls for it.
            State = DronState.IN_FIND;

            Apply(info);
        }

        /// <summary>
        /// With the end time before server now the state becomes EXPIRED. Otherwise, with
        /// nextRewardTime 0, no stored reward mail and a state other than REWARD_FOUND, it becomes
        /// INACTIVE. In every other case the current state is kept.
        /// </summary>
        public void Apply(DronInfoMessage info)
        {
            _info = info;

            long curTime = ServerTimeUtils.currentServerTime;

            if (_info.endTime < curTime)
            {
                State = DronState.EXPIRED;
            }
            else if (_info.nextRewardTime == 0 && _rewardMessage == null && State != DronState.REWARD_FOUND)
            {
                State = DronState.INACTIVE;
            }
        }

        public float GetCountdown()
        {
            // Seconds until endTime, never negative. The division is done on longs before the
            // float conversion, so a 2500 difference gives 2.
            float delta = (_info.endTime - ServerTimeUtils.currentServerTime) / 1000L;
            return delta > 0 ? delta : 0;
        }

        public float GetNextRewardCountdown()
        {
            float delta = (_info.nextRewardTime - ServerTimeUtils.currentServerTime) / 1000L;
            return delta > 0 ? delta : 0;
        }

        public void Deactivate()
        {
            State = DronState.INACTIVE;
        }

        public void ToRewardFound()
        {
            if (_rewardMessage != null)
            {
                ToRewardReadyToGet(_rewardMessage);
                return;
            }

            State = DronState.REWARD_FOUND;
        }

        public void ToRewardReadyToGet(RewardMailMessage message)
        {
            // Ignored while a collection is running or after expiry, so replayed mail can't
            // interrupt either state.
            if (State == DronState.REWARD_COLLECTING_IN_PROGRESS || State == DronState.EXPIRED)
                return;

            _rewardMessage = message;
            State = DronState.REWARD_READY_TO_GET;
        }

        /// <summary>
        /// Acts only when reward mail is held. On success the mail is dropped and two states are
        /// posted, REWARD_COLLECTED and then IN_FIND if time remains and a next reward time exists,
        /// else INACTIVE. On failure the state returns to REWARD_READY_TO_GET and the mail is kept.
        /// </summary>
        public void ToRewardCollected(Action OnSuccess, Action OnError)
        {
            if (_rewardMessage != null)
            {
                State = DronState.REWARD_COLLECTING_IN_PROGRESS;

                MailMessenger.MarkMessageAsRead(_rewardMessage,
                    () =>
                    {
                        if (OnSuccess != null)
                            OnSuccess();

                        _rewardMessage = null;
                        State = DronState.REWARD_COLLECTED;
                        State = GetCountdown() > 0 && _info.nextRewardTime != 0 ?
                            DronState.IN_FIND :
                            DronState.INACTIVE;
                    },
                    () =>
                    {
                        if (OnError != null)
                            OnError();

                        State = DronState.REWARD_READY_TO_GET;
                    }
                );
            }
        }

        public void ToExpired()
        {
            State = DronState.EXPIRED;
        }

        public bool HasReward()
        {
            return State == DronState.REWARD_READY_TO_GET || State == DronState.REWARD_COLLECTING_IN_PROGRESS;
        }
    }
}
