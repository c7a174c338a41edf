/*
 * Quality group holding settings for crash reporting and match telemetry. It has on/off flags for
 * the service and the match service, update periods, and a flags set naming which match values are
 * buffered.
 */
using System;
using UnityEngine;

namespace Game.LOD
{
  [Serializable]
  public class CrashlyticsServiceProperties : QualityProperties
  {
    public bool CrashlyticsService;
    public float PhotonQueueUpdatePeriod;

    public bool MatchCrashlyticsService;
    public float MatchStatsUpdatePeriod;
    public float MatchTimeUpdatePeriod;

    public float ActorPositionUpdatePeriod;
    public float ReadFromBufferPeriod;
    public MatchCrashlyticsService.MatchCrashlyticsKeys BufferedMatchCrashlyticsKeys;
  }

  [Serializable]
  public class CrashlyticsServiceQuality : SerializableQuality
  {
    public CrashlyticsServiceQuality()
    {
    }

    protected override QualityProperties CreateDefault()
    {
      // Both services are enabled by default and every period is 1, except match stats at 10. The
      // buffer combines five flags: moving, HP, weapon shooting, weapon reloading and has target.
      return new CrashlyticsServiceProperties
      {
        CrashlyticsService = true,
        PhotonQueueUpdatePeriod = 1f,
        MatchCrashlyticsService = true,
        MatchStatsUpdatePeriod = 10f,
        MatchTimeUpdatePeriod = 1f,
        ActorPositionUpdatePeriod = 1f,
        ReadFromBufferPeriod = 1f,
        BufferedMatchCrashlyticsKeys = (MatchCrashlyticsService.MatchCrashlyticsKeys.PlayerMoving | MatchCrashlyticsService.MatchCrashlyticsKeys.PlayerHP | MatchCrashlyticsService.MatchCrashlyticsKeys.WeaponShooting | MatchCrashlyticsService.MatchCrashlyticsKeys.WeaponReloading | MatchCrashlyticsService.MatchCrashlyticsKeys.HasTarget)
      };
    }
  }
}
