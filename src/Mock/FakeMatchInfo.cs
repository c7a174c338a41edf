/*
 * Holds a match's data in memory so that it can be handed around and serialized to XML in place of
 * a live match. Actors are kept as an id and team list for serialization, and actorsNames turns
 * them into a dictionary when read. Result delivery is driven from outside: callers invoke the On
 * methods, which raise the result, intermediate and error events. Event queries and final-score
 * polling return empty results or do nothing.
 */
using System;
using System.Collections.Generic;
using Game.Logger;
using UnityEngine;
using System.Xml.Serialization;
using BattleMechs.Client.Message.Battle;
using BattleMechs.Client.Message.Battle.Event;
using Game;
using Game.Match;

namespace Mock
{
    public class FakeMatchInfo : IMatchInfo
    {
        #region logger

        private readonly Game.Logs.SubLogger _logger = Game.Logs.LoggersRepository.Get(typeof(FakeMatchInfo));

        #endregion


        public FakeMatchInfo()
        {
            // The list must exist before AddActor runs, including on objects the XML serializer
            // creates through this constructor.
            Actors = new List<ActorInfo>();
        }


        [Serializable]
        public class ActorInfo
        {
            public string Team { get; set; }
            public string Id { get; set; }
        }


        public event Action<BattleResultInfo> battleResultRecievedEvent;
        public event Action<BattleResultInfo> intermediateBattleResultRecievedEvent;
        public event Action battleResultErrorEvent;


        public DateTime TimeCreated { get; set; }
        public string battleId { get; set; }
        public bool battleCompleted { get; set; }
        public BattleResultInfo battleResult { get; set; }
        public string playerId { get; set; }
        public string playerTeamId { get; set; }
        public MatchMakingType MmType { get; set; }
        public MatchType MatchType { get; set; }


        #region xmlignore

        [XmlIgnore]
        public Dictionary<string, string> actorsNames
        {
            get
            {
                // A new dictionary on each read, keyed by actor id; ToDictionary would throw on a
                // repeated id, which AddActor prevents by removing an entry with the same id
                // first.
                return System.Linq.Enumerable.ToDictionary(Actors, actor => actor.Id, actor => actor.Team);
            }
        }


        [XmlIgnore]
        public Dictionary<string, string> MatchCustomParams { get; set; }

        #endregion


        public List<ActorInfo> Actors { get; set; }


        public void AddActor(string id, string team)
        {
            // Keeps ids unique: adding an existing id moves it to the end with the new team.
            Actors.RemoveAll(x => x.Id == id);
            Actors.Add(new ActorInfo {Id = id, Team = team});
        }


        public BattleMechs.Client.Message.Battle.BattleLog log { get; set; }
        public BattleMechs.Client.Message.Battle.BattleResultMessage matchResult { get; set; }


        public List<T> GetEvents<T>() where T : BattleEvent
        {
            // Always a new empty list, whatever event type is asked for.
            return new List<T>();
        }


        public void GetFinalScores()
        {
        }


        public void StopGetFinalScores()
        {
        }


        public virtual void OnBattleResultRecievedEvent(BattleResultInfo resultInfo)
        {
            Scripts.Utils.Extensions.SafeInvoke(battleResultRecievedEvent, resultInfo);
        }


        public virtual void OnBattleIntermediateResultEvent(BattleResultInfo resultInfo)
        {
            Scripts.Utils.Extensions.SafeInvoke(intermediateBattleResultRecievedEvent, resultInfo);
        }


        public virtual void OnBattleResultErrorEvent()
        {
            Scripts.Utils.Extensions.SafeInvoke(battleResultErrorEvent);
        }


        #region serialization

        public static string Serialize(FakeMatchInfo info)
        {
            var ret = string.Empty;
            try
            {
                // Any exception is swallowed, so a failed serialization returns string.Empty
                // rather than throwing.
                ret = SerializationUtils<FakeMatchInfo>.SerializeXml(info, null);
            }
            catch (Exception)
            {
            }
            return ret;
        }


        public static FakeMatchInfo Deserialize(string contents)
        {
            // Errors are not caught here, unlike Serialize.
            return SerializationUtils<FakeMatchInfo>.DeserializeXmlString(contents, null);
        }

        #endregion
    }
}
