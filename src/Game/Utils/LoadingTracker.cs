/*
 * Measures loading durations in cheat or development builds and periodically sends finished ones
 * to analytics. Begin stores a negative start time under a numbered per-region id, and End adds
 * the current time to turn it into an elapsed value. The dumper coroutine sends and removes every
 * non-negative entry each period. A startup value from the native session is seeded in the static
 * constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Core;
using ZENRIVAN.NativeServices;
using UnityEngine;

namespace Game.Utils
{
    public class LoadingTracker
    {
        #region static constructor 

        static LoadingTracker()
        {
            // Seeded as a finished, non-negative entry with no "$" in its key, so the first dump
            // sends it under "Startup".
            _timeTracked.Add("Startup", PlatformManagement.CurrentSession.UnityLoadingTime/1000f);
        }

        #endregion

        #region fields
        private static float _appmetrTrackingPeriod = 5f;
        private static Dictionary<string, float> _timeTracked = new Dictionary<string, float>();
        private static Dictionary<string, int> _idGen;
        private static bool _isFirstTimeLoaded = true;
        #endregion

        #region public methods
        [System.Diagnostics.Conditional("CHEATS_ENABLED"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
        public static void Begin(string region)
        {
            // A negative value marks an open measurement. Repeated Begin calls for a region get
            // fresh ids, such as "Map$0" then "Map$1", so Add does not hit a duplicate.
            _timeTracked.Add(GetUniqueId(region), -Time.realtimeSinceStartup);
        }

        [System.Diagnostics.Conditional("CHEATS_ENABLED"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
        public static void End(string region)
        {
            // Reuses the current counter without incrementing, so End closes the most recently
            // begun entry. After two Begin("Map") calls, End closes "Map$1" and "Map$0" stays open
            // and unsent. End before any Begin finds nothing.
            string uniqueId = GetUniqueId(region, genNew: false);
            if (_timeTracked.ContainsKey(uniqueId))
            {
                // Example: a start at 12.5 s is stored as -12.5. End at 15.0 s stores 2.5.
                _timeTracked[uniqueId] = Time.realtimeSinceStartup + _timeTracked[uniqueId];
            }
        }

        [System.Diagnostics.Conditional("CHEATS_ENABLED"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
        public static void InitialLoadFinished()
        {
        }

        [System.Diagnostics.Conditional("CHEATS_ENABLED"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
        public static void GarageLoaded()
        {
            if (_isFirstTimeLoaded)
            {
                // Stores the absolute time since startup rather than a duration, and only on the
                // first call.
                _timeTracked.Add("GarageLoaded", Time.realtimeSinceStartup);
                _isFirstTimeLoaded = false;
            }
        }
        
        [System.Diagnostics.Conditional("CHEATS_ENABLED"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
        public static void LaunchDumper()
        {
            // Each call starts another endless dump loop.
            ApplicationContext.CoroutineRunner.Start(DumpCoroutine());
        }
        #endregion

        #region private methods
        private static IEnumerator DumpCoroutine()
        {
            while (true)
            {
                yield return new UnityEngine.WaitForSeconds(_appmetrTrackingPeriod);
                DumpData();
            }
        }

        private static void DumpData()
        {
            Dictionary<string, object> trackingDataToDump = new Dictionary<string, object>();
            for (int i = 0; i < _timeTracked.Keys.Count; i++)
            {
                string id = _timeTracked.Keys.ElementAt(i);
                if (_timeTracked[id] >= 0)
                {
                    // The first occurrence ("$0") keeps the region name, while any later one, such
                    // as "Map$1", becomes "Map_N_event". Several later ones in one dump share that
                    // key, and the last value written wins.
                    var parts = id.Split('$');
                    string key = parts[0];
                    if (parts.Length == 2 && !string.Equals(parts[1], "0"))
                    {
                        key += "_N_event";
                    }
                    string value = _timeTracked[id].ToString("0.00");
                    trackingDataToDump[key] = value;
                    _timeTracked.Remove(id);
                    i--; // prevent shifting indexes due to removal
                }
            }
            // Analytics is only called when at least one entry finished since the last dump.
            if (trackingDataToDump.Keys.Count > 0)
            {
                AnalyticsUtils.TrackLoadingTime(trackingDataToDump);
            }
        }

        private static string GetUniqueId(string region, bool genNew = true)
        {
            if (_idGen == null)
                _idGen = new Dictionary<string, int>();
            if (!_idGen.ContainsKey(region))
            {
                _idGen.Add(region, 0);
            }
            else if (genNew)
            {
                _idGen[region]++;
            }
            return region + "$" + _idGen[region];
        }
        #endregion
 
    }
}
