/*
 * Tracks multi-kill events reported over the network, puts a timed multi-kill status effect on the
 * killer in free-for-all matches, and takes it off once that kill's window has passed. Either
 * HandleKill overload records a kill only once per kill time and then raises OnMultiKillHappened
 * with the streak size and token change. Begin creates the view and registers the service with the
 * update queue, so DoUpdate can compare each stored end time with the network clock every frame.
 * End unregisters it, and after that expired entries stay in the list.
 */
using System;
using System.Collections.Generic;
using Game.Common;
using Game.Mail;
using Game.StatusEffects;
using Scripts.Utils;
using UnityEngine;

namespace Game.Core
{
    public class MultiKillService : Service, IUpdatable
    {
        private const string KillMessagePrefabPath = "UI/InfoElements/MultiKill";

        public GameUI.MultiKillView View { get; private set; }
        
        private struct Kill
        {
            public readonly Actor.IActor Actor;
            public readonly int KillTime;
            public readonly double EndTime;
            public readonly StatusEffect Effect;

            public Kill(Actor.IActor actor, int killTime, uint endTime, StatusEffect effect)
            {
                Actor = actor;
                KillTime = killTime;
                // Incoming times are in milliseconds, but DoUpdate compares against
                // PhotonNetwork.time, which is in seconds. For example, 125500 ms is stored as
                // 125.5.
                EndTime = endTime / 1000d;
                Effect = effect;
            }
        }

        public event Action<Actor.IActor, short, short> OnMultiKillHappened;

        private readonly string[] _locKeys = { "combat/multikill/kill_1", "combat/multikill/kill_2", "combat/multikill/kill_3", "combat/multikill/kill_4", "combat/multikill/kill_5"};

        private readonly List<Kill> _kills = new List<Kill>();

        public MultiKillService()
        {
        }

        public override void Begin()
        {
            View = UIUtils.InstantinateElement(KillMessagePrefabPath).GetComponent<GameUI.MultiKillView>();
            UpdateQueue.AddToUpdateQueue(this);
        }

        public override void End()
        {
            UpdateQueue.RemoveFromUpdateQueue(this);
        }

        public string GetLocKeyForStreak(short streakSize)
        {
            // Clamps the streak to 1..5 and shifts it to a zero-based index. A streak of 0 or less
            // gives kill_1, and a streak of 7 gives kill_5.
            int index = Mathf.Clamp(streakSize, 1, _locKeys.Length) - 1;
            return _locKeys[index];
        }
        
        public void HandleKill(int viewId, short streakSize, int killTime, int nextKillTimeout, short tokensDelta)
        {
            var photonView = PhotonView.Find(viewId);
            if(photonView == null)
                return;
            
            var netFlagHolder = ActorNetwork.ActorNetwork.Find(photonView.ownerId);
            if (netFlagHolder == null)
                return;
            
            HandleKill(netFlagHolder.actorNetwork.actor, streakSize, killTime, nextKillTimeout, tokensDelta);
        }
        
        public void HandleKill(Actor.IActor actor, short streakSize, int killTime, int nextKillTimeout, short tokensDelta)
        {
            // For example, killTime 120000 plus timeout 5000 gives endTime 125000 ms. The status
            // effect gets 125, because integer division drops the fraction, so 125999 would also
            // give 125.
            uint endTime = (uint)(killTime+nextKillTimeout);
            var kill = new Kill(actor, killTime, endTime, new StatusEffect(StatusEffectsEnum.MultiKill, endTime / 1000));
            // The duplicate test matches on kill time alone, across all actors. A repeated report
            // returns before the effect is applied or the event is raised.
            if (_kills.FindIndex(x => x.KillTime == killTime) >= 0)
                return;
            _kills.Add(kill);

            // The effect is applied only in free-for-all matches. DoUpdate removes it from any
            // actor that exposes a status effect manager.
            if (actor is IHas<IStatusEffectManager> statusEffectsManager && Match.Match.instance is FreeForAllMatch)
                statusEffectsManager.iface.Replace(kill.Effect);

            OnMultiKillHappened.SafeInvoke(actor, streakSize, tokensDelta);
        }

        public IUpdatable next { get; set; }
        public IUpdatable prev { get; set; }

        public void DoUpdate()
        {
            // Walks backwards so that RemoveAt does not shift entries that have not been checked
            // yet.
            for (int i = _kills.Count - 1; i >= 0; --i)
            {
                if (_kills[i].EndTime <= PhotonNetwork.time)
                {
                    if (_kills[i].Actor is IHas<IStatusEffectManager> statusEffectsManager)
                        statusEffectsManager.iface.Remove(_kills[i].Effect);
                    _kills.RemoveAt(i);
                }
            }
        }
    }
    
}
