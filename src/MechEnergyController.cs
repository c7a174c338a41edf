/*
 * Adds movement drain and a speed limit to actor energy. Each DoUpdate subtracts consumption
 * scaled by the motion's speedFactor, lets the base regenerate and clamp, and below
 * limitSpeedEnergyMax scales the motion's speedScale linearly from limitSpeedScaleMin. _speedScale
 * holds the factor this controller has applied, so the factor can be swapped or divided out
 * without disturbing other changes to speedScale. _motion is found in OnActorStart and cleared on
 * removal.
 */
using System;
using Game.Actor;
using UnityEngine;

public class MechEnergyController : ActorEnergyController
{
    [Serializable]
    public new class Config
    {
        public float motionEnergyConsumptionRate;
        public float limitSpeedEnergyMax;
        public float limitSpeedScaleMin;
        public float limitSpeedScaleMax;
    }

    #region attributes

    private Game.Actor.IMotion _motion;

    public float motionEnergyConsumptionRate { get; set; }

    public float limitSpeedEnergyMax { get; private set; }
    public float limitSpeedScaleMin { get; private set; }
    public float limitSpeedScaleMax { get; private set; }

    private float _limitSpeedScaleRate;

    private float _speedScale;

    #endregion

    public MechEnergyController(ActorEnergyController.Config actorEnergyConfig, MechEnergyController.Config mechEnergyConfig) : base(actorEnergyConfig)
    {
        motionEnergyConsumptionRate = mechEnergyConfig.motionEnergyConsumptionRate;
        SetSpeedLimit(mechEnergyConfig.limitSpeedEnergyMax, mechEnergyConfig.limitSpeedScaleMin,
            mechEnergyConfig.limitSpeedScaleMax);
    }

    public void SetSpeedLimit(float limitEnergyMax, float speedScaleMin, float speedScaleMax)
    {
        limitSpeedEnergyMax = limitEnergyMax;
        limitSpeedScaleMin = speedScaleMin;
        limitSpeedScaleMax = speedScaleMax;
        // Example: min 0.5, max 1 and limit 20 give a rate of 0.025 per energy unit, so energy 10
        // scales speed by 0.75 and energy 0 by 0.5.
        _limitSpeedScaleRate = (speedScaleMax - speedScaleMin) / limitEnergyMax;

        // reset speedScale to defaults
        if (_motion != null && _speedScale != 1.0f)
            _motion.speedScale /= _speedScale;
        _speedScale = 1.0f;
    }

    public override void DoUpdate()
    {
        // The drain comes before base.DoUpdate so the clamp at zero covers it; for example, rate
        // 2, speedFactor 0.5 and a 0.1 s frame remove 0.1.
        energy -= motionEnergyConsumptionRate*_motion.speedFactor*Time.deltaTime;

        base.DoUpdate();

        if (energy < limitSpeedEnergyMax)
        {
            var newSpeedScale = limitSpeedScaleMin + _limitSpeedScaleRate * energy;
            // Multiplying by new over old replaces the earlier factor: going from 0.75 to 0.6
            // multiplies speedScale by 0.8.
            _motion.speedScale *= (newSpeedScale / _speedScale);
            _speedScale = newSpeedScale;
        }
        else if (_speedScale != 1.0f)
        {
            // At or above the limit, the applied factor is divided out once and recorded as 1.
            _motion.speedScale /= _speedScale;
            _speedScale = 1.0f;
        }
    }

    public override void OnActorStart()
    {
        base.OnActorStart();

        _motion = Game.Common.Iface.FindIface<Game.Actor.IMotion>(actor);
    }

    protected override void RemoveComponent()
    {
        _motion = null;

        base.RemoveComponent();
    }
}
