/*
 * Runs each frame during a match. It compares the smoothed frame time with the quality service's
 * FPS limits and steps one quality group down or up, with a cooldown after each attempt. It also
 * records lags, sampled frame time and native memory use for the statistics getters. Begin
 * registers for updates and match-state mail only when MatchContext.dynamicQualityStarter exists,
 * and End unregisters. Statistics reset when a match reaches InProgress.
 */
using System;
using Game.Common;
using Game.Core;
using Game.Diagnostics;
using Game.Mail;
using Game.Match;
using ZENRIVAN.NativeServices;
using UnityEngine;

namespace Game.LOD
{
  public class DynamicQualitySwitcher : Service, IMailSubscriber<MatchStateChangedMailMessage>, IUpdatable
  {
    private const float SlowUtilsUpdatePeriod = 0.5f; // sec
    private const float LagOrPauseTreshold = 0.5f; // sec
    private float _slowUtilsTimePassed;
    /// <summary>
    /// The net number of successful degrade steps. Upgrades subtract from it, so it can drop below
    /// zero.
    /// </summary>
    private int _degradeCount;

    private float _fpsAccumulator;
    private int _measurementsCount;
    private long _sumMemory;
    private int _maxMemoryUsed;
    private int _lagsCount;
    private float _lagDurationAccumulator;
    private float _maxLagDuration;
    private bool _isLagging;
    private float _lagLength;
    private float _prevFrameTime;
    /// <summary>
    /// Starting below zero lets the first eligible frame attempt a switch at once.
    /// </summary>
    private float _cooldownTime = -1f;

    public int DegradeCount
    {
      get { return _degradeCount;}
      // The setter raises MaxDegradeCount whenever the count goes above the recorded peak.
      private set
      {
        _degradeCount = value;
        if(MaxDegradeCount < _degradeCount)
          MaxDegradeCount = _degradeCount;
      }
    }

    public int MaxDegradeCount { get; private set; }

    public float GetAverageFPS()
    {
      // This is the sample count divided by the summed smoothed frame time. 100 samples at 0.025
      // each sum to 2.5, which gives 40. Until the sum reaches 1 the divisor stays at 1, so the
      // result equals the sample count.
      return _measurementsCount / Mathf.Max(_fpsAccumulator, 1f);
    }

    public int GetAverageMemUsed()
    {
      // The summed samples are divided by the sample count, or by 1 when there are none, and then
      // by 1024.
      return (int)(_sumMemory / Mathf.Max(_measurementsCount, 1) / 1024);
    }

    public int GetMaxMemUsed()
    {
      return _maxMemoryUsed / 1024;
    }

    public int GetLagsCount()
    {
      return _lagsCount;
    }

    public float GetMaxLagDuration()
    {
      return _maxLagDuration;
    }

    public float GetAvgLagDuration()
    {
      return _lagDurationAccumulator / Mathf.Max(_lagsCount, 1);
    }

    public IUpdatable next { get; set; }
    public IUpdatable prev { get; set; }
    public void DoUpdate()
    {
      //detect lags and stops
      float deltaTimeOfCurrentFrame = Time.timeSinceLevelLoad - _prevFrameTime;
      // A frame counts as a lag when it takes more than twice the smoothed delta, with the limit
      // capped at 0.1. A smoothed delta of 0.016 gives a 0.032 limit. Consecutive slow frames add
      // up to one lag, which is counted on the first normal frame after them.
      if (deltaTimeOfCurrentFrame > Mathf.Min(Time.smoothDeltaTime * 2, 0.1f))
      {
        _isLagging = true;
        _lagLength += deltaTimeOfCurrentFrame;
      }
      else if (_isLagging)
      {
        _lagsCount++;
        _lagDurationAccumulator += _lagLength;
        _maxLagDuration = Mathf.Max(_maxLagDuration, _lagLength);
        _lagLength = 0f;
        _isLagging = false;
      }
      _prevFrameTime = Time.timeSinceLevelLoad;

      // A frame over 0.5 skips sampling and switching, but it has already been counted in the lag
      // tracking above.
      if (Time.deltaTime > LagOrPauseTreshold)
      {
        return;
      }

      // Sampling happens about every 0.5 of unscaled time. The timer advances after this check, so
      // the first sample waits until more than 0.5 has built up.
      if (_slowUtilsTimePassed > SlowUtilsUpdatePeriod)
      {
        _slowUtilsTimePassed = 0f;
        int usedNativeMem = NativeUtils.GetUsedMemory();
        if (_maxMemoryUsed < usedNativeMem)
        {
          _maxMemoryUsed = usedNativeMem;
        }
        _sumMemory += usedNativeMem;
        _fpsAccumulator += Time.smoothDeltaTime;
        _measurementsCount++;
      }

      _slowUtilsTimePassed += Time.unscaledDeltaTime;
      if (_cooldownTime < 0f)
      {
        // With a minimum of 30 fps the switcher degrades when the smoothed delta is above about
        // 0.0333. With a maximum of 60 it upgrades when the delta is below about 0.0167. Between
        // the two nothing happens and the cooldown is not restarted.
        if (Time.smoothDeltaTime > 1f / ApplicationContext.QualityService.GetMinFps())
        {
          DegradeQuality();
        }
        else if (Time.smoothDeltaTime < 1f / ApplicationContext.QualityService.GetMaxFps())
        {
          UpgradeQuality();
        }
      }
      else
      {
        // The cooldown uses scaled time, so a time scale of 0 keeps it from running out.
        _cooldownTime -= Time.deltaTime;
      }
    }

    private SerializableQuality GetSetting<T>() where T : SerializableQuality
    {
      // Returns the first registered setting whose type is T.
      return ApplicationContext.QualityService.GetSettings().Find(setting => setting is T);
    }

    private bool DegradeQuality()
    {
      // The cooldown restarts even when no group can degrade, so a failed attempt also waits. The
      // || chain stops at the first group that degrades, so only one group changes per attempt.
      _cooldownTime = ApplicationContext.QualityService.GetQualitySwitchCooldown();
      //At min fps convinient order is: Shadows, Bloom, Shaders, Particles, Common.
      if (GetSetting<ShadowsQuality>().TryToDegradeQuality()
          || GetSetting<BloomQuality>().TryToDegradeQuality()
          || GetSetting<ShadersQuality>().TryToDegradeQuality()
          || GetSetting<ParticlesQuality>().TryToDegradeQuality()
          || GetSetting<CommonQuality>().TryToDegradeQuality())
      {
        DegradeCount++;
        return true;
      }

      return false;
    }

    private bool UpgradeQuality()
    {
      // Upgrades walk the groups in a different order from degrades. The cooldown restarts whether
      // or not a group moves up.
      _cooldownTime = ApplicationContext.QualityService.GetQualitySwitchCooldown();
      //At max fps convinient order is: Shaders, Common, Bloom, Particles, Shadows.
      if (GetSetting<ShadersQuality>().TryToUpQuality()
          || GetSetting<CommonQuality>().TryToUpQuality()
          || GetSetting<BloomQuality>().TryToUpQuality()
          || GetSetting<ParticlesQuality>().TryToUpQuality()
          || GetSetting<ShadowsQuality>().TryToUpQuality()
          )
      {
        DegradeCount--;
        return true;
      }

      return false;
    }

    public void ResetCounters()
    {
      MaxDegradeCount = 0;
      // The backing field is written directly so the setter's peak tracking is skipped.
      _degradeCount = 0;
    }

    public override void Begin()
    {
      // Without a starter the switcher stays out of the update queue and the mail system, so no
      // measurements are taken.
      if (MatchContext.dynamicQualityStarter == null)
      {
        return;
      }

      _prevFrameTime = Time.timeSinceLevelLoad;
      MailMessenger.Subscribe<MatchStateChangedMailMessage>(this);
      UpdateQueue.AddToUpdateQueue(this);
    }

    public override void End()
    {
      MailMessenger.Unsubscribe<MatchStateChangedMailMessage>(this);
      UpdateQueue.RemoveFromUpdateQueue(this);
    }

    public void MailReceived(MatchStateChangedMailMessage message)
    {
      switch (message.State)
      {
        case MatchState.InProgress:
          // The peak is lowered to the current degrade count, so it measures only degrades from
          // the start of the match. Other match states are ignored.
          MaxDegradeCount = _degradeCount;
          _fpsAccumulator = 0f;
          _measurementsCount = 0;
          _maxMemoryUsed = 0;
          _sumMemory = 0;
          _lagsCount = 0;
          _lagDurationAccumulator = 0f;
          _maxLagDuration = 0f;
          _isLagging = false;
          break;
      }
    }
  }
}
