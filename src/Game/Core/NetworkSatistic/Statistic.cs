/*
 * Plain holder for network counters such as ping, message, packet and traffic totals and rates,
 * plus a helper that scales a byte count into a readable unit.
 */
using System;
using UnityEngine;

namespace Game.Core.NetworkSatistic
{

    public struct Statistic
    {
        public enum Unit {Kb, Mb, Gb};

        public uint Ping;
        
        public uint IncomingMessageCount;
        public uint OutgoingMessageCount;

        public uint IncomingTraffic;
        public uint OutgoingTraffic;

        public uint IncomingPacketsCount;
        public uint OutgoingPacketsCount;

        public uint IncomingTrafficPerSecong;
        public uint OutgoingTrafficPerSecong;

        public uint MaxIncomingTrafficPerSecong;
        public uint MaxOutgoingTrafficPerSecong;

        public uint IncomingPacketsPerSecond;
        public uint OutgoingPacketsPerSecond;
        
        /// <summary>
        /// Divides once into KB, then for each larger unit divides again while the size is at least
        /// 1024; e.g. 3,145,728 bytes gives 3072 KB, then 3 MB, then stays at 3 with unit Mb.
        /// </summary>
        public static float Rescale(ulong memSizeInBytes, out Unit unit)
        {
            unit = Unit.Kb;
            var size = (float) memSizeInBytes / 1024f;
            var measurements = Enum.GetValues(typeof(Unit)).Length;
            for (var i = 1; i < measurements; i++)
            {
                if (size < 1024f)
                    continue;
                
                unit = (Unit)i;
                size /= 1024f;
            }

            return size;
        }

    }
    
}
