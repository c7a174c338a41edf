/*
 * Keeps an actor's energy between zero and maxEnergy, changing it by regenRate per second while
 * the controller sits in UpdateQueue. Being enabled means being in that queue: isEnabled reads
 * membership, and Enable and Disable add or remove the controller and raise enablingEvent with the
 * new state. The constructor copies the Config values and does not enqueue, so nothing regenerates
 * until isEnabled is set to true. Removal from the actor and actor deactivation both take the
 * controller out of the queue first.
 */
using System;
using Game.Actor;
using Game.Common;
using UnityEngine;

public class ActorEnergyController : ActorComponent, IActorEnergy, IUpdatable
{
    [Serializable]
    public class Config
    {
        public float maxEnergy;
        public float startEnergy;
        public float regenRate;
    }

    #region attributes

    /// <summary>
    /// Max energy capacity
    /// </summary>
    public float maxEnergy { get; set; }

    /// <summary>
    /// Current energy value
    /// </summary>
    public float energy { get; set; }

    /// <summary>
    /// Energy restore rate per second
    /// </summary>
    public float regenRate { get; set; }

    #endregion

    public bool isEnabled
    {
        get { return UpdateQueue.IsUpdating(this); }
        set
        {
            // The setter calls Enable or Disable only when the state actually changes, so
            // enablingEvent fires once per transition and a repeated assignment does nothing.
            if (value)
            {
                if (!isEnabled) Enable();
            }
            else
            {
                if (isEnabled) Disable();
            }
        }
    }

    public event Action<bool, IActorEnergy> enablingEvent;

    public ActorEnergyController(Config config)
    {
        maxEnergy = config.maxEnergy;
        // startEnergy is not checked against maxEnergy here; a larger value stays until the first
        // DoUpdate clamps it.
        energy = config.startEnergy;
        regenRate = config.regenRate;
    }

    #region enabling effects

    protected virtual void Enable()
    {
        UpdateQueue.AddToUpdateQueue(this);

        if (enablingEvent != null)
        {
            enablingEvent(true, this);
        }
    }

    protected virtual void Disable()
    {
        UpdateQueue.RemoveFromUpdateQueue(this);

        if (enablingEvent != null)
        {
            enablingEvent(false, this);
        }
    }

    #endregion

    #region IUpdatable

    IUpdatable IUpdatable.next { get; set; }
    IUpdatable IUpdatable.prev { get; set; }

    public virtual void DoUpdate()
    {
        // Any value above the cap, maxEnergy, is clamped.
        var energyCap = maxEnergy;
        // Example: regenRate 5 and a 0.02 s frame add 0.1, so 99.95 with maxEnergy 100 becomes
        // 100.05 and is clamped to 100; a negative regenRate drains and stops at 0.
        energy += regenRate * Time.deltaTime;

        if (energyCap < energy)
        {
            energy = maxEnergy;
        }
        else if (energy < 0.0f)
        {
            energy = 0.0f;
        }
    }

    #endregion

    #region activation

    protected override void AddComponent(IActor actor)
    {
        base.AddComponent(actor);
    }

    protected override void RemoveComponent()
    {
        // Disabling before base removal takes the controller out of UpdateQueue and raises
        // enablingEvent with false.
        if (isEnabled)
            Disable();

        base.RemoveComponent();
    }

    public override void OnActorDeactivate()
    {
        if (isEnabled)
            Disable();
    }

    #endregion
}
