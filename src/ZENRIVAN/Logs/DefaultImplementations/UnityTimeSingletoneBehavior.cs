/*
 * Copies Unity's frame count and real time since startup into static properties on every Update.
 * Readers see the values from the last Update, or the defaults before the first one.
 */
using ZENRIVAN.Common.Unity;
using UnityEngine;

namespace ZENRIVAN.Logs.DefaultImplementations
{
    public class UnityTimeSingletoneBehavior : SingletonBehavior<UnityTimeSingletoneBehavior>
    {
        public static int FrameCount { get; private set; }

        public static float RealTimeSinceStartup { get; private set; }

        private void Update()
        {
            FrameCount = Time.frameCount;
            RealTimeSinceStartup = Time.realtimeSinceStartup;
        }
    }
}
