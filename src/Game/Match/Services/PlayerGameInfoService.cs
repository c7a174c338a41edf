/*
 * Keeps buff lists and mech stats per session id and applies the stats to that session's mech,
 * whichever arrives first. UpdateBuffState stores the data and pushes the stats to a mech already
 * found by session id. OnActorAdded, fed by ActorWatcherService, pushes stored stats to a mech
 * that appears later, matched by its photonView owner id. Begin must run before any update or
 * lookup, because it creates the dictionary.
 */
using System.Collections.Generic;
using System.IO;
using BattleMechs.Client.Message.Battle.Stats;
using BattleMechs.Client.Message.Buff;
using Game.ActorNetwork;
using Game.Common;
using Game.Core;
using Game.Match.Services.Models;

namespace Game.Match.Services
{
    public class PlayerGameInfoService : Service
    {
        private readonly ProtoSerializer _proto = new ProtoSerializer();
        private Dictionary<int, PlayerGameInfoModel> _playersGameInfo;

        public PlayerGameInfoService()
        {
        }

        public override void Begin()
        {
            base.Begin();

            _playersGameInfo = new Dictionary<int, PlayerGameInfoModel>();
            MatchContext.ActorWatcherService.ActorAdded += OnActorAdded;
        }

        public override void End()
        {
            if (MatchContext.ActorWatcherService != null)
            {
                MatchContext.ActorWatcherService.ActorAdded -= OnActorAdded;
            }

            base.End();
        }

        /// <summary>
        /// Returns null for a session that has no stored data yet.
        /// </summary>
        public PlayerGameInfoModel GetModel(int sessionId)
        {
            PlayerGameInfoModel result;
            _playersGameInfo.TryGetValue(sessionId, out result);
            return result;
        }

        public void UpdateBuffState(int sessionId, ClientBuffInfo[] buffs, MechStats stats)
        {
            PlayerGameInfoModel info;

            // The first update for a session creates its model; later updates overwrite the buffs
            // and stats in place.
            if (!_playersGameInfo.TryGetValue(sessionId, out info))
            {
                var model = new PlayerGameInfoModel();

                _playersGameInfo[sessionId] = model;

                info = model;
            }

            info.BuffsCollectionModel.Buffs = buffs;
            info.MechStatsModel.MechStats = stats;

            TryUpdateExistingMechsStats(sessionId, stats);
        }

        public void UpdateBuffState(byte[] state)
        {
            // The bytes hold a serialized ClientPlayerBuffInfo, whose session id, buffs and stats
            // are passed to the overload above.
            var msg = (ClientPlayerBuffInfo)_proto.Deserialize(new MemoryStream(state), null,
                typeof(ClientPlayerBuffInfo));

            UpdateBuffState(msg.SessionId, msg.BuffsList, msg.MechStats);
        }
        
        private void OnActorAdded(Actor.Actor actor)
        {
            var netActor = actor.FindIface<ActorNetwork.ActorNetwork>();
            if (netActor == null || netActor.photonView == null)
            {
                return;
            }

            var ownerSessionId = netActor.photonView.ownerId;
            PlayerGameInfoModel model;
            // Actors of sessions with no stored data are left unchanged; they get stats later
            // through TryUpdateExistingMechsStats.
            if (!_playersGameInfo.TryGetValue(ownerSessionId, out model))
            {
                return;
            }

            var mech = actor as Mech;
            if (mech == null)
            {
                return;
            }
           
            mech.UpdateMechStats(model.MechStatsModel.MechStats);
        }

        private void TryUpdateExistingMechsStats(int sessionId, MechStats newStats)
        {
            // With no actor for the session yet, the stats wait in the model until OnActorAdded
            // applies them.
            var actor = ActorNetwork.ActorNetwork.Find(sessionId);
            if (actor == null)
            {
                return;
            }

            var mech = actor as Mech;
            if (mech == null)
            {
                return;
            }

            mech.UpdateMechStats(newStats);
        }
    }
}
