/*
 * Energy-shield variant of NetDamage that stays only in server-calculated matches. Start destroys
 * it otherwise, sets the energy-shield target id, and falls back to a parent IActor when actor is
 * still null.
 */
using System;
using UnityEngine;
using Game.Actor;
using Game.Match;

namespace Game.ActorNetwork
{
  public class NetEnergyShieldDamage : NetDamage
  {
    private void Start()
    {
      this._damageCalculatedOnServer = Game.Match.Match.instance != null && Game.Match.Match.instance.DamageCalculatedOnServer;
      if (!this._damageCalculatedOnServer)
      {
        GameObject.Destroy(this);
      }
      else
      {
        this.targetId = PredefinedTargetID.EnergyShield;
        if (this.actor != null)
          return;
        this.actor = this.gameObject.GetComponentInParent(typeof (IActor)) as IActor;
      }
    }
  }
}
