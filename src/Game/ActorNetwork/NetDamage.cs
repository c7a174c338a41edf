/*
 * Synchronizes an actor's damage and hit points over Photon. On the locally controlled online copy
 * it gathers HP changes from the damage controller into per-source slots, where a slot is actor id
 * times 8 plus equipment slot. Once the configured interval has passed, DoUpdate sends the current
 * HP and the packed per-source damage to the other clients. Remote copies set their own damage and
 * heal scales to zero and apply the received HP through RemoteUpdateHpV2. When the match computes
 * damage on the server, pending hits from WillHPChangeEvent are sent as Hit or HitV2 RPCs instead.
 * OnActorActivate dereferences _damageInfo, which only OnActorStart creates, so start must come
 * before activation.
 */
using System;
using UnityEngine;
using Game.Actor;
using Game.Damage;
using Game.Equipment;
using Game.Match;
using BattleMechs.Client.Game;
using Game.Common;
using Game.Network;
using Game.Weapon;

namespace Game.ActorNetwork
{
  /// <summary>
  /// Requires a damage controller on the same object. OnActorStart finds it with FindIface, and the
  /// role handler and the serialization start and stop methods use it without null checks.
  /// </summary>
  [RequireComponent(typeof(IDamageController))]
  public class NetDamage : BehaviourActorComponent, IUpdatable
  {
    /// <summary>
    /// Length of every accumulator array. An index is actor id * 8 + equipment slot, so 512 covers
    /// actor ids 0 to 63 with slots 0 to 7. FindCauser decodes the same 6 + 3 bits.
    /// </summary>
    private const int NetDamageMaxAlloc = 512;
    /// <summary>
    /// Makes DoUpdate send server-side hits with SerializeWillHpChangeDamageV2 (HitV2 with long
    /// entries) rather than SerializeWillHpChangeDamage (Hit with int entries).
    /// </summary>
    private static bool UseHitV2 = true;
    protected bool _damageCalculatedOnServer;
    private bool _disableClientUpdateHp;
    /// <summary>
    /// Same bits as the -512 used when packing: it clears the low 9 bits that hold the source index
    /// and keeps the upper bits that carry the damage value.
    /// </summary>
    private const uint NetDamageMask = 4294966784;
    /// <summary>
    /// The low three bits of a source index select the equipment slot, matching the literal 7 in
    /// FindCauser.
    /// </summary>
    private const uint NetWeaponIndexMask = 7;
    /// <summary>
    /// Millisecond realtime threshold that DoUpdate must pass before the next send.
    /// </summary>
    private float _nextSendDamageTickCount;
    private int _netViewId;
    private string _playerId;
    /// <summary>
    /// Reused for every incoming update in RemoteUpdateHpV2. It is created in OnActorStart and
    /// cleared in RemoveComponent.
    /// </summary>
    private DamageInfo _damageInfo;
    private bool _isSerializeDamage;
    private bool _isHpChanged;
    private int _accumulatedDamageCount;
    /// <summary>
    /// Client HP pack, indexed by source: summed damage, earliest shot time, distance entry and hit
    /// count. These arrays exist only between StartDamageSerialization and StopDamageSerialization.
    /// </summary>
    private float[] _damageAccumulators;
    private float[] _damageTimeAccumulators;
    private float[] _damageDistance;
    private byte[] _damageHitsCount;
    private bool _isWillHpSerializeDamage;
    private bool _willHpChange;
    private int _willHpChangeAccumulatedDamageCount;
    /// <summary>
    /// Server-damage pack with the same layout, filled from WillHPChangeEvent. Time entries start
    /// at int.MaxValue so that Math.Min keeps the earliest shot time.
    /// </summary>
    private float[] _willHpChangeDamageAccumulators;
    private float[] _willHpChangeDamageTimeAccumulators;
    private float[] _willHpChangeDistanceSqr;
    private byte[] _willHpChangeHitsCount;
    /// <summary>
    /// Earliest serverShotTime across the current will-change pack. The single-RPC Hit path sends
    /// it, and it is reset to int.MaxValue after each send.
    /// </summary>
    private int _minServerShotTimeForSerializationPack;
    /// <summary>
    /// Taken from the match's SendRapidHits. When set, the Hit path sends one RPC per source, each
    /// carrying that source's own shot time.
    /// </summary>
    private bool _rpcHitsNewLogic;
    /// <summary>
    /// Minimum milliseconds between sends. OnActorStart replaces it with the match's
    /// UpdateHPTimeoutMillis.
    /// </summary>
    private float _damageSerializationInterval = 1f;

    protected IDamageController damageController { get; private set; }

    protected IActorNetwork actorNetwork { get; private set; }

    protected INetActor netActor { get; private set; }

    IUpdatable IUpdatable.next { get; set; }

    IUpdatable IUpdatable.prev { get; set; }

    public void DoUpdate()
    {
      if (!this._isSerializeDamage && !this._isWillHpSerializeDamage)
        return;
      // Uses Unity realtime so that sends follow wall-clock time. The seconds value is truncated
      // to whole milliseconds, e.g. 12.3456 s becomes 12345.
      int nowMillis = (int) ((double) Time.realtimeSinceStartup * 1000.0);
      if ((double) nowMillis <= (double) this._nextSendDamageTickCount)
        return;
      if (this._isSerializeDamage && this._isHpChanged)
        this.SerializeDamage();
      if (this._isWillHpSerializeDamage && this._willHpChange)
      {
        if (NetDamage.UseHitV2)
          this.SerializeWillHpChangeDamageV2();
        else
          this.SerializeWillHpChangeDamage();
      }
      // The timer moves forward even when neither pack had data. For example, now 5000 with
      // interval 100 allows no send before 5101.
      this._nextSendDamageTickCount = (float) nowMillis + this._damageSerializationInterval;
    }

    /// <summary>
    /// Resolves the owning actor early, because OnActorStart reads this.actor.
    /// </summary>
    protected virtual void Awake() => this.actor = this.gameObject.FindIface<IActor>();

    public override void OnActorStart()
    {
      IMatch instance = Game.Match.Match.instance;
      // In single-player and BotKOH matches, or with no Photon connection, the component
      // unregisters itself and destroys itself.
      if (instance == null || (instance.matchType & (MatchType.Single | MatchType.BotKOH)) != 0 || !PhotonNetwork.connected)
      {
        this.RemoveComponent();
        GameObject.Destroy(this);
      }
      else
      {
        this.damageController = this.gameObject.FindIface<IDamageController>();
        this._damageCalculatedOnServer = instance.DamageCalculatedOnServer;
        this._disableClientUpdateHp = instance.DisableClientUpdateHP;
        this._damageSerializationInterval = instance.UpdateHPTimeoutMillis;
        this._rpcHitsNewLogic = instance.SendRapidHits;
        this._damageInfo = new DamageInfo();
        this.netActor = this.actor as INetActor;
        this.actorNetwork = this.actor.FindIface<IActorNetwork>();
        if (this.actorNetwork != null)
        {
          // RPCs are dispatched by view id. A non-positive id skips registration, and
          // RemoveComponent uses the same test before unregistering.
          this._netViewId = this.actorNetwork.photonView.viewID;
          if (0 < this._netViewId)
          {
            RPCDispatcher.RegisterRPC(this._netViewId, "RemoteUpdateHP", new System.Action<int, float, int[]>(this.RemoteUpdateHP));
            RPCDispatcher.RegisterRPC(this._netViewId, "RemoteUpdateHpV2", new System.Action<int, float, float, int[]>(this.RemoteUpdateHpV2));
            RPCDispatcher.RegisterRPC(this._netViewId, "RemoteSyncRequest", new System.Action<int>(this.RemoteSyncRequest));
          }
          this.actorNetwork.NetRoleChangedEvent += new System.Action<NetRole, NetRole, IActorNetwork>(this.OnNetRoleChanged);
          // A role that was set before the subscription is replayed as a change from
          // Uninitialized, so scales and serialization match the current role.
          NetRole netRole = this.actorNetwork.netRole;
          if (netRole != NetRole.Uninitialized)
            this.OnNetRoleChanged(netRole, NetRole.Uninitialized, this.actorNetwork);
          this._playerId = this.actorNetwork.playerId;
        }
      }
    }

    public override void OnActorActivate()
    {
      UpdateQueue.AddToUpdateQueue(this);
      this._damageInfo.causer = null;
      // Server-calculated matches collect pending hits for the whole active period, whatever the
      // net role.
      if (!this._damageCalculatedOnServer)
        return;
      this.StartWillHpChangeSerialization();
    }

    public override void OnActorDeactivate()
    {
      UpdateQueue.RemoveFromUpdateQueue(this);
      // StopDamageSerialization unhooks the events and frees the arrays. Otherwise only the scales
      // are restored to 1.
      if (this._isSerializeDamage)
      {
        this.StopDamageSerialization();
      }
      else if (this.damageController != null)
      {
        this.damageController.damageScale = 1f;
        this.damageController.HealScale = 1f;
      }
      if (!this._damageCalculatedOnServer)
        return;
      this.StopWillHpChangeSerialization();
    }

    protected override void RemoveComponent()
    {
      // Deactivates first, so the update-queue entry and the controller events are removed while
      // damageController is still set.
      if (this.actor.actorState == ActorState.Active)
        this.OnActorDeactivate();
      if (0 < this._netViewId)
      {
        RPCDispatcher.UnregisterRPC(this._netViewId, "RemoteUpdateHP", new System.Action<int, float, int[]>(this.RemoteUpdateHP));
        RPCDispatcher.UnregisterRPC(this._netViewId, "RemoteUpdateHpV2", new System.Action<int, float, float, int[]>(this.RemoteUpdateHpV2));
        RPCDispatcher.UnregisterRPC(this._netViewId, "RemoteSyncRequest", new System.Action<int>(this.RemoteSyncRequest));
        // Zeroing the id keeps a second call from unregistering again.
        this._netViewId = 0;
      }
      if (this.actorNetwork != null)
      {
        this.actorNetwork.NetRoleChangedEvent -= new System.Action<NetRole, NetRole, IActorNetwork>(this.OnNetRoleChanged);
        this.actorNetwork = null;
      }
      this.damageController = null;
      this._damageInfo = null;
      base.RemoveComponent();
    }

    /// <summary>
    /// Picks which NetDamage an HP or sync RPC on this view is meant for. RemoteUpdateHpV2 and
    /// RemoteSyncRequest ignore calls with another id. Subclasses set it before the base start
    /// runs.
    /// </summary>
    public int targetId { get; set; }

    protected virtual void OnNetRoleChanged(
      NetRole newRole,
      NetRole oldRole,
      IActorNetwork inActorNetwork)
    {
      // When damage is computed on the server, locally controlled copies take no direct damage or
      // healing (scales 0). Otherwise they take it in full.
      if (ActorNetwork.IsLocalControlledNetRole(newRole))
      {
        if (this._damageCalculatedOnServer)
        {
          this.damageController.damageScale = 0.0f;
          this.damageController.HealScale = 0.0f;
        }
        else
        {
          this.damageController.damageScale = 1f;
          this.damageController.HealScale = 1f;
        }
        // Only the online local copy sends HP, and only if the match allows client HP updates.
        // Returning here skips the stop below.
        if (newRole == NetRole.LocalControlledOnline)
        {
          if (!this._disableClientUpdateHp)
            this.StartDamageSerialization();
          return;
        }
      }
      else
      {
        // Remote copies never apply damage themselves; their HP arrives through RemoteUpdateHpV2.
        this.damageController.damageScale = 0.0f;
        this.damageController.HealScale = 0.0f;
        // On first becoming remote in a client-calculated match, asks the view's owner for an
        // immediate HP send, which the owner answers in RemoteSyncRequest.
        if (!this._damageCalculatedOnServer && newRole == NetRole.RemoteControlled && oldRole == NetRole.Uninitialized)
        {
          PhotonView photonView = inActorNetwork.photonView;
          photonView.RPC("RemoteSyncRequest", photonView.owner, new object[]
          {
            this.targetId
          });
        }
      }
      // Any role other than LocalControlledOnline ends client HP sending.
      if (!this._isSerializeDamage)
        return;
      this.StopDamageSerialization();
    }

    private void StartWillHpChangeSerialization()
    {
      this.damageController.WillHPChangeEvent += new System.Action<IDamageController, DamageInfo>(this.OnWillHpChange);
      this._minServerShotTimeForSerializationPack = int.MaxValue;
      this._willHpChangeDamageAccumulators = new float[NetDamageMaxAlloc];
      this._willHpChangeDamageTimeAccumulators = new float[NetDamageMaxAlloc];
      this._willHpChangeDistanceSqr = new float[NetDamageMaxAlloc];
      this._willHpChangeHitsCount = new byte[NetDamageMaxAlloc];
      for (int index = 0; index < this._willHpChangeDamageTimeAccumulators.Length; ++index)
        this._willHpChangeDamageTimeAccumulators[index] = int.MaxValue;
      this._isWillHpSerializeDamage = true;
    }

    private void StopWillHpChangeSerialization()
    {
      this._willHpChangeDamageAccumulators = null;
      this._willHpChangeDamageTimeAccumulators = null;
      this._willHpChangeDistanceSqr = null;
      this._willHpChangeHitsCount = null;
      this.damageController.WillHPChangeEvent -= new System.Action<IDamageController, DamageInfo>(this.OnWillHpChange);
      this._isWillHpSerializeDamage = false;
    }

    private void StartDamageSerialization()
    {
      this.damageController.DestructedEvent += new System.Action<IDamageController, DamageInfo>(this.OnDestructed);
      this.damageController.HPChangedEvent += new System.Action<IDamageController, DamageInfo>(this.OnDamage);
      this._damageAccumulators = new float[NetDamageMaxAlloc];
      this._damageTimeAccumulators = new float[NetDamageMaxAlloc];
      this._damageDistance = new float[NetDamageMaxAlloc];
      this._damageHitsCount = new byte[NetDamageMaxAlloc];
      this._isSerializeDamage = true;
    }

    private void StopDamageSerialization()
    {
      // Clearing both flags keeps DoUpdate from reaching SerializeDamage after the arrays are
      // dropped.
      this._isHpChanged = this._isSerializeDamage = false;
      this._damageAccumulators = null;
      this._damageTimeAccumulators = null;
      this._damageDistance = null;
      this._damageHitsCount = null;
      this.damageController.DestructedEvent -= new System.Action<IDamageController, DamageInfo>(this.OnDestructed);
      this.damageController.HPChangedEvent -= new System.Action<IDamageController, DamageInfo>(this.OnDamage);
    }

    private void OnWillHpChange(IDamageController inDamageController, DamageInfo damageInfo)
    {
      if (inDamageController.isDestructed || damageInfo == null)
        return;
      this.AccumulateDamage(damageInfo, ref this._willHpChangeDamageAccumulators, ref this._willHpChangeDamageTimeAccumulators, ref this._willHpChangeDistanceSqr, ref this._willHpChangeHitsCount, ref this._willHpChangeAccumulatedDamageCount);
      this._minServerShotTimeForSerializationPack = Math.Min(damageInfo.serverShotTime, this._minServerShotTimeForSerializationPack);
      this._willHpChange = true;
    }

    private void OnDamage(IDamageController inDamageController, DamageInfo damageInfo)
    {
      if (inDamageController.isDestructed || damageInfo == null)
        return;
      this.AccumulateDamage(damageInfo, ref this._damageAccumulators, ref this._damageTimeAccumulators, ref this._damageDistance, ref this._damageHitsCount, ref this._accumulatedDamageCount);
      this._isHpChanged = true;
    }

    /// <summary>
    /// Flushes pending client HP at once, including the final hit, instead of waiting for
    /// DoUpdate's interval.
    /// </summary>
    private void OnDestructed(IDamageController inDamageController, DamageInfo damageInfo)
    {
      if (!PhotonNetwork.connected || this.actorNetwork == null)
        return;
      if (damageInfo != null)
        this.AccumulateDamage(damageInfo, ref this._damageAccumulators, ref this._damageTimeAccumulators, ref this._damageDistance, ref this._damageHitsCount, ref this._accumulatedDamageCount);
      this.SerializeDamage();
      this._damageAccumulators = null;
      if (this._isWillHpSerializeDamage)
        this.StopWillHpChangeSerialization();
      // The view's buffered RPCs are removed only when the destroyed controller belongs to this
      // actor itself.
      if (inDamageController.owner != this.actor)
        return;
      PhotonNetwork.RemoveRPCs(this.actorNetwork.photonView);
    }

    /// <summary>
    /// Adds one hit to the slot for its source. Example: actor id 3 firing from slot 2 maps to 3 *
    /// 8 + 2 = 26. A slot going from empty (below 0.001) to filled raises the counter, so the
    /// counter matches the number of filled slots the serializers walk. Hits whose causer is not
    /// equipment of a net actor, or whose index falls outside the array, are dropped.
    /// </summary>
    private void AccumulateDamage(
      DamageInfo damageInfo,
      ref float[] damageAccumulator,
      ref float[] damageTimeAccumulator,
      ref float[] damageDistanceSqr,
      ref byte[] damageHitsCount,
      ref int accumulationCounter)
    {
      IEquipment equipment = (damageInfo.causer as IEquipmentComponent)?.Equipment;
      if (equipment == null)
        return;
      INetActor actor = equipment.actor as INetActor;
      if (actor == null)
        return;
      int index = actor.id * 8 + equipment.slotIndex;
      if (index < 0 || index >= damageAccumulator.Length)
        return;
      float previousDamage = damageAccumulator[index];
      if (previousDamage < 0.001f)
        ++accumulationCounter;
      damageAccumulator[index] = previousDamage + damageInfo.damage;
      damageTimeAccumulator[index] = Math.Min((float) damageInfo.serverShotTime, damageTimeAccumulator[index]);
      damageDistanceSqr[index] = (float) (int) damageInfo.distance;
      ++damageHitsCount[index];
    }

    /// <summary>
    /// Builds one int per filled slot. The low 9 bits hold the slot index, and the upper 23 hold
    /// those bits of BitConverter32.ToUint(damage), which RemoteUpdateHpV2 turns back with ToFloat.
    /// Each sent slot is zeroed, and the loop stops once the counted entries are written.
    /// </summary>
    private void SerializeDamage()
    {
      this._isHpChanged = false;
      int accumulatedDamageCount = this._accumulatedDamageCount;
      int[] data = new int[accumulatedDamageCount];
      if (0 < accumulatedDamageCount)
      {
        int dataIndex = 0;
        for (uint key = 0; (long) key < (long) this._damageAccumulators.Length; ++key)
        {
          float damageAccumulator = this._damageAccumulators[(int) key];
          if (0.001f < damageAccumulator)
          {
            this._damageAccumulators[(int) key] = 0.0f;
            data[dataIndex++] = (int) key | (int) BitConverter32.ToUint(damageAccumulator) & -512;
            if (--accumulatedDamageCount == 0)
              break;
          }
        }
        this._accumulatedDamageCount = 0;
      }
      // Sends the current HP even with an empty pack, which receivers apply as damage or healing
      // with no causer. Both the older RPC and the heal-limit RPC go to all other clients.
      this.actorNetwork.photonView.RPC("RemoteUpdateHP", PhotonTargets.Others, new object[3]
      {
        this.targetId,
        this.damageController.hp,
        data
      });
      this.actorNetwork.photonView.RPC("RemoteUpdateHpV2", PhotonTargets.Others, new object[4]
      {
        this.targetId,
        this.damageController.hp,
        this.damageController.HealLimit,
        data
      });
    }

    /// <summary>
    /// Int-packed Hit send for server-calculated damage. It uses SerializeDamage's packing plus
    /// each slot's earliest shot time. The slots are cleared even when nothing is sent because the
    /// total is zero or the actor id is negative.
    /// </summary>
    private void SerializeWillHpChangeDamage()
    {
      this._willHpChange = false;
      int accumulatedDamageCount = this._willHpChangeAccumulatedDamageCount;
      int[] data = new int[accumulatedDamageCount];
      int[] shotTimes = new int[accumulatedDamageCount];
      float totalDamage = 0.0f;
      if (0 < accumulatedDamageCount)
      {
        int dataIndex = 0;
        for (uint key = 0; (long) key < (long) this._willHpChangeDamageAccumulators.Length; ++key)
        {
          float damageAccumulator = this._willHpChangeDamageAccumulators[(int) key];
          if (0.001f < damageAccumulator)
          {
            totalDamage += damageAccumulator;
            this._willHpChangeDamageAccumulators[(int) key] = 0.0f;
            shotTimes[dataIndex] = (int) this._willHpChangeDamageTimeAccumulators[(int) key];
            data[dataIndex] = (int) key | (int) BitConverter32.ToUint(damageAccumulator) & -512;
            this._willHpChangeDamageTimeAccumulators[(int) key] = int.MaxValue;
            ++dataIndex;
            if (--accumulatedDamageCount == 0)
              break;
          }
        }
        this._willHpChangeAccumulatedDamageCount = 0;
      }
      if ((double) totalDamage > 0.0 && this.netActor.id >= 0)
      {
        if (!this._rpcHitsNewLogic)
        {
          this.actorNetwork.photonView.RPC("Hit", PhotonTargets.AllViaServer, new object[5]
          {
            this.netActor.id,
            this.targetId,
            this._minServerShotTimeForSerializationPack,
            data,
            this._netViewId
          });
        }
        else
        {
          // Rapid-hit mode sends one RPC per source, with that source's shot time instead of the
          // pack minimum, reusing a one-element array.
          int[] singleHitData = new int[1];
          for (int index = 0; index < data.Length; ++index)
          {
            singleHitData[0] = data[index];
            this.actorNetwork.photonView.RPC("Hit", PhotonTargets.AllViaServer, new object[5]
            {
              this.netActor.id,
              this.targetId,
              shotTimes[index],
              singleHitData,
              this._netViewId
            });
          }
        }
      }
      this._minServerShotTimeForSerializationPack = int.MaxValue;
    }

    /// <summary>
    /// Packs each filled slot into one long through DamageSerializationV3 and sends them all in a
    /// single HitV2. A negative actor id returns before anything is cleared, so hits keep
    /// accumulating until the id is valid.
    /// </summary>
    private void SerializeWillHpChangeDamageV2()
    {
      if (this.netActor.id < 0)
        return;
      int packetSize = this._willHpChangeAccumulatedDamageCount;
      this._willHpChange = false;
      this._willHpChangeAccumulatedDamageCount = 0;
      if (packetSize <= 0)
        return;
      long[] data = new long[packetSize];
      int dataIndex = 0;
      for (int key = 0; key < this._willHpChangeDamageAccumulators.Length && packetSize >= 0; ++key)
      {
        float damageAccumulator = this._willHpChangeDamageAccumulators[key];
        if (damageAccumulator >= 0.001f)
        {
          // Splits the index back into actor and slot; index 26 gives owner 3 and weapon 2.
          int owner = key / 8;
          int weaponIndex = key - owner * 8;
          // Damage is rounded up, e.g. 12.2 becomes 13. The shot time keeps only its remainder
          // modulo 4096, e.g. 10000 becomes 1808.
          float roundedDamage = Mathf.Ceil(this._willHpChangeDamageAccumulators[key]);
          int timeStamp = (int) this._willHpChangeDamageTimeAccumulators[key] % 4096;
          int distanceAccumulator = Mathf.RoundToInt(Mathf.Sqrt(this._willHpChangeDistanceSqr[key]));
          long damage = DamageSerializationV3.Serialize(roundedDamage, timeStamp, (short) distanceAccumulator, this._willHpChangeHitsCount[key], (byte) 0, owner, weaponIndex);
          data[dataIndex] = damage;
          ++dataIndex;
          --packetSize;
          // Every sent slot is reset in full, with time back at int.MaxValue, so the next pack
          // starts empty.
          this._willHpChangeDamageAccumulators[key] = 0.0f;
          this._willHpChangeDamageTimeAccumulators[key] = int.MaxValue;
          this._willHpChangeDistanceSqr[key] = 0.0f;
          this._willHpChangeHitsCount[key] = (byte) 0;
        }
      }
      if (dataIndex <= 0)
        return;
      this.actorNetwork.photonView.RPC("HitV2", PhotonTargets.AllViaServer, new object[4]
      {
        this.netActor.id,
        this.targetId,
        data,
        this._netViewId
      });
    }

    /// <summary>
    /// Receiving end of the Hit RPC sent by SerializeWillHpChangeDamage. It does nothing in this
    /// class; being protected virtual, derived classes can handle it.
    /// </summary>
    [RPC]
    protected virtual void Hit(
      int inActorId,
      int inTargetId,
      int inMinServerShotTimeForSerializationPack,
      int[] inDamageData,
      int inViewId)
    {
    }

    /// <summary>
    /// Receiving end of HitV2 from SerializeWillHpChangeDamageV2; empty here and overridable.
    /// </summary>
    [RPC]
    protected virtual void HitV2(
      int inActorId,
      int inTargetId,
      long[] inDamageData,
      int inViewId)
    {
    }

    /// <summary>
    /// Older HP update. It forwards to RemoteUpdateHpV2 with the current local heal limit, which
    /// therefore stays unchanged.
    /// </summary>
    [RPC]
    protected virtual void RemoteUpdateHP(int inTargetId, float hp, int[] damageData) => this.RemoteUpdateHpV2(inTargetId, hp, this.damageController.HealLimit, damageData);

    /// <summary>
    /// Entries before the last are applied one by one with their own causer, each clamped just
    /// under the remaining gap to the sent HP. The last entry's causer receives whatever difference
    /// remains, as damage, or as healing if negative. Example with no entries: local 100 and sent
    /// 70 gives 30 damage with no causer; sent 110 gives 10 healing.
    /// </summary>
    [RPC]
    private void RemoteUpdateHpV2(int inTargetId, float hp, float healLimit, int[] damageData)
    {
      if (inTargetId != this.targetId)
        return;
      this.damageController.HealLimit = healLimit;
      int lastIndex = damageData.Length - 1;
      if (0 <= lastIndex)
      {
        for (int entryIndex = 0; entryIndex < lastIndex; ++entryIndex)
        {
          uint inDamageInfo = (uint) damageData[entryIndex];
          float damage = BitConverter32.ToFloat(inDamageInfo & NetDamageMask);
          float hpGap = this.damageController.hp - hp;
          if ((double) hpGap < (double) damage)
            damage = hpGap - 0.001f;
          this._damageInfo.damage = damage;
          this.FindCauser(inDamageInfo);
          this.damageController.InflictServerHpAffect(this._damageInfo);
        }
        uint lastDamageInfo = (uint) damageData[lastIndex];
        this._damageInfo.damage = this.damageController.hp - hp;
        this.FindCauser(lastDamageInfo);
        if ((double) this._damageInfo.damage >= 0.0)
          this.damageController.InflictServerDamage(this._damageInfo);
        else
        {
          this._damageInfo.damage = -this._damageInfo.damage;
          this.damageController.InflictServerHeal(this._damageInfo);
        }
      }
      else
      {
        this._damageInfo.damage = this.damageController.hp - hp;
        this._damageInfo.causer = null;
        if ((double) this._damageInfo.damage >= 0.0)
          this.damageController.InflictServerDamage(this._damageInfo);
        else
        {
          this._damageInfo.damage = -this._damageInfo.damage;
          this.damageController.InflictServerHeal(this._damageInfo);
        }
      }
    }

    /// <summary>
    /// Decodes the source of a packed entry: bits 3 to 8 give the actor id and bits 0 to 2 the
    /// slot, so 26 gives actor 3, slot 2. The causer becomes that slot's first IWeapon component,
    /// or null when the actor, slot or equipment is missing.
    /// </summary>
    private void FindCauser(uint damageInfo)
    {
      IWeapon weapon = null;
      INetActor actor = ActorNetwork.Find((int) (damageInfo >> 3) & 63);
      if (actor != null)
      {
        int index = (int) damageInfo & 7;
        IEquipmentSlotCollection slots = actor.FindIface<IEquipmentSlotCollection>();
        if (slots != null && 0 <= index && index < slots.count)
        {
          IEquipment equipment = slots[index].equipment;
          if (equipment != null)
          {
            ReadOnlyArray<object> components = equipment.components;
            for (int componentIndex = 0; componentIndex < components.count; ++componentIndex)
            {
              weapon = components[componentIndex] as IWeapon;
              if (weapon != null)
                break;
            }
          }
        }
      }
      this._damageInfo.causer = weapon;
    }

    /// <summary>
    /// Answers the request sent from OnNetRoleChanged with an immediate SerializeDamage for this
    /// target.
    /// </summary>
    [RPC]
    protected virtual void RemoteSyncRequest(int target)
    {
      if (target != this.targetId)
        return;
      this.SerializeDamage();
    }
  }
}
