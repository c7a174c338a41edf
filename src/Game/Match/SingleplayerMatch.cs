using Game.Actor;
using Game.Team;
#if !(UNITY_METRO || UNITY_WP8)
#endif
using UnityEngine;

namespace Game.Match
{
    public class SingleplayerMatch : Game.Match.Match, IMatch
    {
        public override MatchType matchType
        {
            get { return MatchType.Single; }
        }

        public override bool RequestSpawnPlayerActor(int slotIndex, string pointName, byte[] pointsByDistance = null)
        {
            RequestSpawnPlayerActor(instance.GetMechBySlotIndex(slotIndex), pointName, pointsByDistance);

            return true;
        }

        public override bool RequestSpawnPlayerActor(Actor.IActor actor, string pointName, byte[] pointsByDistance = null)
        {
            if (actor == null)
            {
                return false;
            }

            DestroyPlayerActor();

            team.Add(actor as ITeamMember);

            SetupTransform(actor, pointName, SpawnPresetIndex, SelectSpawnPoint(team.index));

            actor.Start();

            var mech = actor as Mech;
            var slot = GetSlotByMech(mech.inventoryId);
            UseMech(slot);

            PlayerActor.instance = actor;

            return true;
        }

        protected override void Start()
        {
            base.Start();

            locationName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

            team = TeamManager.GetTeamWithIndex(0);
            MatchStarted();
        }

        protected override void OnDestroy()
        {
            MatchFinished(MatchState.Abort);

            base.OnDestroy();

            team = null;
        }

        bool IMatch.MatchIsConnected()
        {
            return true;
        }

        protected override void MatchFinished(MatchState finishState)
        {
            
        }

    }
}
