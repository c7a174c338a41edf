/*
 * Service that enables the platform ANR watchdog on Begin. The flag stops repeated Begin calls
 * from enabling it again.
 */
using Game.Core;
using ZENRIVAN.NativeServices;

namespace Game.LOD
{
    public class ANRDebugService : Service
    {
		private bool _isWatchdogRunning = false;

        public override void Begin()
        {
			UpdateWatchdog(true);
		}

        public override void End()
        {
        }
		
		private void UpdateWatchdog(bool ANRTracking)
		{
			if (ANRTracking && !_isWatchdogRunning)
			{
				PlatformManagement.EnableAnrWatchDog(true);
				_isWatchdogRunning = true;
			}
			else if (!ANRTracking && _isWatchdogRunning)
			{
				PlatformManagement.EnableAnrWatchDog(false);
				_isWatchdogRunning = false;
			}
		}
	}
}
