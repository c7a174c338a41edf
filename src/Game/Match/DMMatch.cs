/*
 * Deathmatch network match. Start assigns team index 0 before the base start runs. Connect
 * requests a master server and keeps the returned holder so OnDestroy can release it. On success
 * it joins or creates the room for MatchId; on failure it calls SetDirty on the master server
 * manager. Remote actors spawned by RPC are placed on team.next rather than the team index that
 * was sent.
 */
using UnityEngine;
using Game.Core;
using Game.Mail;
using Game.Team;
using Game.Network;
using Scripts.Utils;

using NMTechTable = Game.Network.Hashtable;

namespace Game.Match
{
    public class DMMatch : NetworkMatch
    {
        /// <summary>
        /// Holder for the pending master server request started in Connect; it is released before
        /// the base teardown.
        /// </summary>
        private Holder _searchBestServerHolder;


        public override MatchType matchType
        {
            get { return MatchType.DM; }
        }


        protected override void Start()
        {
            team   = TeamManager.GetTeamWithIndex(0);
            base.Start();
        }

        protected override void OnDestroy()
        {
            HolderExtensions.SafeRelease( _searchBestServerHolder );

            base.OnDestroy();
        }

        protected override void Connect()
        {
            // The result arrives through OnGetMasterSuccess or OnGetMasterFailed.
            _searchBestServerHolder = ApplicationContext.MasterServerManager.GetMasterServer( OnGetMasterSuccess, OnGetMasterFailed );
        }


        private void OnGetMasterSuccess(string address, int port)
        {
            NetworkManager.instance.JoinOrCreateRoom
            (
                address, MatchId, -1, true, null, null, _actorNr, ConnectionFinished
            );
        }

        private void OnGetMasterFailed()
        {
            ApplicationContext.MasterServerManager.SetDirty();
        }


        [RPC]
        override protected void RemoteInstantiate(string actorId, int viewID, int teamIndex,
            Vector3 position, Quaternion rotation, byte[] instantiateData, byte[] instantiateData2, string pointName)
        {
            // The teamIndex argument is not used; every remote actor goes to team.next.
            InstantiateRemoteActor(actorId, viewID, team.next, position, rotation, instantiateData, instantiateData2);

        }

    }
}// namespace Game.Match
