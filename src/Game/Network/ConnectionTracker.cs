/*
 * Watches a connection manager for drops by pinging it in a loop while it reports Connected.
 * Assigning ConnectionManager moves the state-change subscription and starts or stops the loop.
 * Each ping success schedules the next ping, so pings start at least PING_MIN_PERIOD seconds
 * apart. A ping timeout or send failure raises onConnectionDropDetected. The loop counts as
 * running when either _pingHolder or _deferredPingCoroutine is set.
 */
using Game.Core;
using Scripts.Utils;
using System;
using System.Collections;
using UnityEngine;

namespace Game.Network
{
    public class ConnectionTracker : IConnectionTracker
    {
        /// <summary>
        /// In seconds. It is measured with Time.realtimeSinceStartup, so time scale does not affect
        /// it.
        /// </summary>
        public const float PING_MIN_PERIOD = 1f;

        public Action onConnectionDropDetected { get; set; }

        /// <summary>
        /// When the last ping was sent; used to keep pings apart.
        /// </summary>
        float _lastPingTimestamp;

        IConnectionManager _connectionManager;
        /// <summary>
        /// Handle of the ping in flight; tracking releases it to stop.
        /// </summary>
        Holder _pingHolder;
        /// <summary>
        /// Delayed next ping, used when a reply came back faster than PING_MIN_PERIOD.
        /// </summary>
        Coroutine _deferredPingCoroutine;

        public IConnectionManager ConnectionManager
        {
            get { return _connectionManager; }
            set
            {
                if (_connectionManager != value)
                {
                    // The old manager is stopped and unsubscribed before the new one is hooked up,
                    // so callbacks never run against both.
                    if (_connectionManager != null)
                    {
                        if (_connectionManager.Connected)
                            FinishConnectionTracking();

                        _connectionManager.onConnectionStateChanged -= OnConnectionStateChanged;
                    }

                    _connectionManager = value;

                    if (_connectionManager != null)
                    {
                        _connectionManager.onConnectionStateChanged += OnConnectionStateChanged;
                        if (_connectionManager.Connected)
                            LaunchConnectionTracking();
                    }
                }
            }
        }

        void LaunchConnectionTracking()
        {
            // Either field being set means the loop is already running; starting again would run
            // two ping chains.
            if (_pingHolder != null || _deferredPingCoroutine != null)
                return;

            DoPing();
        }

        void FinishConnectionTracking()
        {
            if (_pingHolder == null && _deferredPingCoroutine == null)
                return;

            Holder.SafeRelease(ref _pingHolder);

            if (_deferredPingCoroutine != null)
            {
                ApplicationContext.CoroutineRunner.Stop(_deferredPingCoroutine);
                _deferredPingCoroutine = null;
            }
        }

        void DoPing()
        {
            _pingHolder = _connectionManager.Ping(OnPingSuccess, OnPingTimeout, OnPingSendFailure);
            _lastPingTimestamp = Time.realtimeSinceStartup;
        }

        void OnConnectionStateChanged()
        {
            if (_connectionManager.Connected)
                LaunchConnectionTracking();
            else
                FinishConnectionTracking();
        }

        void OnPingSuccess(int time)
        {
            _pingHolder = null;
            // Example: a reply 0.3 s after sending gives pingPeriod 0.3, so the next ping waits
            // 0.7 s. A reply after 1.2 s pings again at once.
            var pingPeriod = Time.realtimeSinceStartup - _lastPingTimestamp;
            if (pingPeriod >= PING_MIN_PERIOD)
            {
                DoPing();
            }
            else
            {
                _deferredPingCoroutine = ApplicationContext.CoroutineRunner.Start(DeferredPingCoroutine(PING_MIN_PERIOD - pingPeriod));
            }
        }


        void OnPingTimeout(int time)
        {
            _pingHolder = null;
            OnConnectionDropDetected(time);
        }

        void OnPingSendFailure()
        {
            if (onConnectionDropDetected != null)
                onConnectionDropDetected();
        }

        void OnConnectionDropDetected(int time)
        {
            if (onConnectionDropDetected != null)
                onConnectionDropDetected();
        }

        IEnumerator DeferredPingCoroutine(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            DoPing();
            // Cleared after DoPing, so the loop counts as running for the whole wait.
            _deferredPingCoroutine = null;
        }
    }
}
