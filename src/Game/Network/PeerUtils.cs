/*
 * Detects incoming traffic on a connected peer by comparing its BytesIn with the value saved in
 * stat at the previous call, then saves both counters. It returns false without touching stat when
 * either argument is null or the peer is not connected.
 */
using ExitGames.Client.Photon;
using System;

namespace Game.Network
{
    public static class PeerUtils
    {
        public static bool CheckConnectionIsInProgress(PhotonPeer peer, ref PeerStat stat)
        {
            var _inprogress = false;

            if (peer != null && stat != null && peer.PeerState == PeerStateValue.Connected)
            {
                _inprogress = !stat.BitesIn.Equals(peer.BytesIn);

                stat.BitesIn = peer.BytesIn;
                stat.BitesOut = peer.BytesOut;
            }

            return _inprogress;
        }
    }
}
