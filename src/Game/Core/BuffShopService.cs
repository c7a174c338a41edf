/*
 * Keeps a client copy of the buff catalog and of the player's stored and active buffs. Every
 * resource call sends its success, directly or through the catalog handler, into ApplyPlayerBuffs,
 * and its failure into OnFail. ApplyPlayerBuffs replaces both player lists, applies the wallet
 * state and notifies subscribers. It then restarts a coroutine that waits for the earliest active
 * expiry and requests status again, so refreshes chain until no buff is active. A finished-quest
 * mail also requests status. Initialize subscribes to mail, and Dispose unsubscribes, stops the
 * timer and drops the conflict binding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Buff;
using Game.Mail;
using static GameUI.ScreensManager;
using MVCS.Services;
using MVCS.Services.Player;
using MVCS.View.Buffs;
using Solvovel.App.MVCS.Installer;
using Solvovel.App.Utils.Extensions;
using RestClient;
using Scripts.Utils;
using UnityEngine;
using Zenject;

namespace Game.Core {
  public class BuffShopService : IBuffShopService, IDisposable, IInitializable, IMailSubscriber<QuestFinishedMailMessage> {
    [Zenject.Inject] private IBuffShopResource _client;
    [Zenject.Inject] private IScreenManager _screenManager;
    [Zenject.Inject(Id = MVCSInstallerKeys.ContextContainer)]
    private DiContainer _container;

    private Coroutine _coroutine;

    private readonly Collection<BuffInfo> _list = new Collection<BuffInfo>();
    private readonly Collection<StoredBuff> _stored = new Collection<StoredBuff>();
    private readonly Collection<ActiveBuff> _active = new Collection<ActiveBuff>();

    private event Action OnListUpdated;
    public event Action OnStatusFailed;

    /// <summary>
    /// Subscribing doubles as lazy loading. If the catalog is already filled, the new handler is
    /// called at once; otherwise the full catalog is requested and the handler fires when it
    /// arrives. Each subscription made while the catalog is still empty sends another request.
    /// </summary>
    public event Action OnStatusUpdated {
      add {
        OnListUpdated += value;
        if (_list.Count > 0) { value.SafeInvoke(); } else { All(); }
      }
      remove {
        OnListUpdated -= value;
      }
    }

    public bool IsAvailable {
      get { return Player.BuffsAvailable; }
    }

    public Collection<StoredBuff> Stored {
      get { return _stored; }
    }

    public Collection<ActiveBuff> Active {
      get { return _active; }
    }

    /// <summary>
    /// Matches each active buff to catalog entries by id. An id missing from the catalog adds
    /// nothing, and before the catalog loads the result is empty.
    /// </summary>
    public List<BuffInfo> ActiveBuffs {
      get {
        var result = new List<BuffInfo>();
        foreach (var buff in _active) {
          result.AddRange(_list.FindAll(x => x.Id.Equals(buff.id)));
        }
        return result;
      }
    }

    public void Activate(string id) {
      _client.Activate(id).Then(OnActivateSuccess).Catch(OnFail);
    }

    public void Replace(string id, string replaceId) {
      _client.Replace(id, replaceId).Then(OnReplaceSuccess).Catch(OnFail);
    }

    public void DisableAll() {
      _client.DisableAll().Then(OnDisableAllSuccess).Catch(OnFail);
    }

    public BuffInfo Find(Predicate<BuffInfo> pred) {
      return _list.Find(pred);
    }

    public List<BuffInfo> FindAll(Predicate<BuffInfo> pred) {
      return _list.FindAll(pred);
    }

    public void Initialize() {
      MailMessenger.Subscribe(this);
    }

    public void Dispose() {
      _container.UnbindId<BuffActivateConflictMessage>("ConflictedBuffIds");
      _coroutine.May(ApplicationContext.CoroutineRunner.Stop);
      MailMessenger.Unsubscribe(this);
    }

    public void MailReceived(QuestFinishedMailMessage message) {
      Status();
    }

    private void All() {
      _client.All().Then(OnAllSuccess).Catch(OnFail);
    }

    private void Status() {
      _client.Status().Then(OnStatusSuccess).Catch(OnFail);
    }

    private void OnAllSuccess(BuffsInfoMessage msg) {
      _list.Clear();
      _list.AddRange(msg.BuffInfos);
      ApplyPlayerBuffs(msg.PlayerBuffs);
    }

    private void OnStatusSuccess(PlayerBuffInfoMessage msg) {
      ApplyPlayerBuffs(msg);
    }

    private void OnActivateSuccess(PlayerBuffInfoMessage msg) {
      ApplyPlayerBuffs(msg);
    }

    private void OnReplaceSuccess(PlayerBuffInfoMessage msg) {
      ApplyPlayerBuffs(msg);
    }

    private void OnDisableAllSuccess(PlayerBuffInfoMessage msg) {
      ApplyPlayerBuffs(msg);
    }

    /// <summary>
    /// Every successful response lands here. Stopping the previous coroutine before starting a new
    /// one keeps a single pending status poll, timed from the new active list.
    /// </summary>
    private void ApplyPlayerBuffs(PlayerBuffInfoMessage buffs) {
      _stored.Clear();
      _stored.AddRange(buffs.StoredBuffs);
      _active.Clear();
      _active.AddRange(buffs.ActiveBuffs);
      MenuContext.Wallet.Apply(buffs.PlayerWalletState);
      OnListUpdated.SafeInvoke();
      _coroutine.May(ApplicationContext.CoroutineRunner.Stop);
      _coroutine = ApplicationContext.CoroutineRunner.Start(ScheduleUpdate());
    }

    /// <summary>
    /// Non-resource errors skip the special cases below, but every failure still raises
    /// OnStatusFailed.
    /// </summary>
    private void OnFail(Exception e) {
      var exception = e as ResourceException;
      if (exception != null) {
        if (exception.Code == ResponseError.NOT_ENOUGH) {
          _screenManager.ShowScreen(Screens.Bank, null);
        }
        if (exception.Code == ResponseError.BUFF_ACTIVATE_CONFLICT &&
            exception.ErrorMessage is BuffActivateConflictMessage) {
          // The conflict message is bound into the container before the popup is created,
          // replacing any earlier binding under the same id; Dispose removes it.
          _container.RebindId<BuffActivateConflictMessage>("ConflictedBuffIds")
              .FromInstance((BuffActivateConflictMessage) exception.ErrorMessage);
          BuffConflictPopupView.Create();
        }
      }
      OnStatusFailed.SafeInvoke();
    }

    private IEnumerator ScheduleUpdate() {
      // Only the soonest-expiring active buff sets the wait. With no active buff nothing is
      // scheduled and polling stops.
      var buff = _active.OrderBy(x => x.ActiveTill).FirstOrDefault();
      if (buff == null) yield break;

      // Times are in milliseconds: 2500 ms left waits 2.5 s. An expiry already past still waits
      // one second before polling again.
      yield return new WaitForSeconds(Mathf.Max((buff.ActiveTill - ServerTimeUtils.currentServerTime) / 1000f, 1f));

      Status();
    }
  }
}
