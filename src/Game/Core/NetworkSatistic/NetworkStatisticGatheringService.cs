/*
 * Samples Photon peer traffic counters once a second and folds them into a running Statistic that
 * holds totals, per-second rates and peak traffic rates. Subclasses supply the peer. Begin turns
 * traffic stats on, resets the peer counters and starts two repeating coroutines, one every 1 s
 * for gathering and one every 20 s for flushing. Each gather compares fresh raw counters with the
 * previous raw snapshot, adds the differences to the totals, derives rates from the change in
 * totals, stores the new snapshot and raises OnStatisticUpdatedEvent. ResetStatistic clears the
 * peer counters, the snapshot and the totals together.
 */
using System;
using System.Collections;
using ExitGames.Client.Photon;
using Scripts.Utils;
using UnityEngine;

namespace Game.Core.NetworkSatistic
{
    public abstract class NetworkStatisticGatheringService : Service
    {
        /// <summary>
        /// Both periods are in seconds and are passed to WaitForSeconds.
        /// </summary>
        private const float StatisticGatherPeriod = 1f;
        private const float StatisticFlushPeriod = 20f;

        public Statistic Statistic { get; private set; }

        public event Action OnStatisticUpdatedEvent;

        protected abstract PhotonPeer Peer { get; }

        private Coroutine _statisticGatherCoroutine;
        private Coroutine _statisticFlushCoroutine;
        /// <summary>
        /// Raw peer counters from the previous sample. Each gather takes differences against this
        /// snapshot, not against the accumulated totals.
        /// </summary>
        private PeerStatistic _peerStatistic;
        
        public void ResetStatistic()
        {
            // The peer counters and the snapshot are reset together, so the next difference starts
            // from zero on both sides.
            Peer.TrafficStatsReset();
            _peerStatistic = new PeerStatistic();
            Statistic = new Statistic();
        }

        public override void Begin()
        {
            Peer.TrafficStatsEnabled = true;
            Peer.TrafficStatsReset();
            _statisticGatherCoroutine =
                ApplicationContext.CoroutineRunner.Start(PeriodicTask(StatisticGatherPeriod, GatherStatistic));
            _statisticFlushCoroutine =
                ApplicationContext.CoroutineRunner.Start(
                    PeriodicTask(StatisticFlushPeriod, period => { FlushStatistic(); }));
        }

        public override void End()
        {
            ApplicationContext.CoroutineRunner.Stop(_statisticGatherCoroutine);
            ApplicationContext.CoroutineRunner.Stop(_statisticFlushCoroutine);
            PhotonNetwork.networkingPeer.TrafficStatsEnabled = false;
        }

        private void GatherStatistic(float deltaTime)
        {
            var statistic = new PeerStatistic
            {
                IncomingMessagesCount = (uint)Peer.TrafficStatsGameLevel.TotalIncomingMessageCount,
                OutgoingMessagesCount = (uint)Peer.TrafficStatsGameLevel.TotalOutgoingMessageCount,
                IncomingTraffic = (uint)Peer.TrafficStatsIncoming.TotalPacketBytes,
                OutgoingTraffic = (uint)Peer.TrafficStatsOutgoing.TotalPacketBytes,
                IncomingPacketsCount = (uint)Peer.TrafficStatsIncoming.TotalPacketCount,
                OutgoingPacketsCount = (uint)Peer.TrafficStatsOutgoing.TotalPacketCount
            };

            var gatheredStatistic = new Statistic
            {
                Ping = (uint) Peer.RoundTripTime,
                IncomingMessageCount = Statistic.IncomingMessageCount +
                                       GetStepBetweenValues(_peerStatistic.IncomingMessagesCount,
                                           statistic.IncomingMessagesCount),
                OutgoingMessageCount = Statistic.OutgoingMessageCount +
                                       GetStepBetweenValues(_peerStatistic.OutgoingMessagesCount,
                                           statistic.OutgoingMessagesCount),
                IncomingTraffic = Statistic.IncomingTraffic +
                                  GetStepBetweenValues(_peerStatistic.IncomingTraffic, statistic.IncomingTraffic),
                OutgoingTraffic = Statistic.OutgoingTraffic +
                                  GetStepBetweenValues(_peerStatistic.OutgoingTraffic, statistic.OutgoingTraffic),
                IncomingPacketsCount = Statistic.IncomingPacketsCount +
                                       GetStepBetweenValues(_peerStatistic.IncomingPacketsCount,
                                           statistic.IncomingPacketsCount),
                OutgoingPacketsCount = Statistic.OutgoingPacketsCount +
                                       GetStepBetweenValues(_peerStatistic.OutgoingPacketsCount,
                                           statistic.OutgoingPacketsCount)
            };

            // Rate is the increase in the total over the fixed period. deltaTime is the configured
            // period, not the measured elapsed time. For example, totals going from 4000 to 4500
            // with a period of 1 gives 500 per second.
            gatheredStatistic.IncomingTrafficPerSecong =
                (uint)((gatheredStatistic.IncomingTraffic - Statistic.IncomingTraffic) / deltaTime);
            gatheredStatistic.OutgoingTrafficPerSecong =
                (uint)((gatheredStatistic.OutgoingTraffic - Statistic.OutgoingTraffic) / deltaTime);
            gatheredStatistic.IncomingPacketsPerSecond =
                (uint)((gatheredStatistic.IncomingPacketsCount - Statistic.IncomingPacketsCount) / deltaTime);
            gatheredStatistic.OutgoingPacketsPerSecond =
                (uint)((gatheredStatistic.OutgoingPacketsCount - Statistic.OutgoingPacketsCount) / deltaTime);

            // Peaks carry forward from the previous Statistic, so they only ever rise until
            // ResetStatistic.
            gatheredStatistic.MaxIncomingTrafficPerSecong = Math.Max(gatheredStatistic.IncomingTrafficPerSecong,
                Statistic.MaxIncomingTrafficPerSecong);
            gatheredStatistic.MaxOutgoingTrafficPerSecong = Math.Max(gatheredStatistic.OutgoingTrafficPerSecong,
                Statistic.MaxOutgoingTrafficPerSecong);
            
            // The snapshot is replaced only after every difference has been taken against the old
            // one.
            _peerStatistic = statistic;
            Statistic = gatheredStatistic;

            OnStatisticUpdatedEvent.SafeInvoke();
        }

        private void FlushStatistic()
        {
        }

        /// <summary>
        /// Waits before each call, so the first action runs one full period after start. The fixed
        /// period is passed as the delta. A single WaitForSeconds instance is reused, and the loop
        /// runs until the coroutine is stopped.
        /// </summary>
        private static IEnumerator PeriodicTask(float period, Action<float> action)
        {
            var waitPeriodSeconds = new WaitForSeconds(period);
            while (true)
            {
                yield return waitPeriodSeconds;
                action.Invoke(period);
            }
        }

        private struct PeerStatistic
        {
            public uint IncomingMessagesCount;
            public uint OutgoingMessagesCount;
            public uint IncomingTraffic;
            public uint OutgoingTraffic;
            public uint IncomingPacketsCount;
            public uint OutgoingPacketsCount;
        }
        
        /// <summary>
        /// Returns how much a counter grew. If the counter went down, for example after a reset,
        /// the new value is counted as growth since that reset. For example, 300 to 800 gives 500,
        /// and 800 to 300 gives 300.
        /// </summary>
        private static uint GetStepBetweenValues(uint from, uint to)
        {
            return to >= from ? to - from : to;
        }
    }
}
