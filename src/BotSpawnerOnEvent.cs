/*
 * Keeps a list of spawned bots and resizes it on request. Spawn adds new bots or destructs the
 * oldest ones, and destroyed bots are dropped from the list instead of respawned.
 */
using System.Collections.Generic;
using BattleMechs.Client.STE.ClientServerCommand;
using Game.Actor;
using Game.Damage;
using Game.Match;
using Game.Network;
using Game.UI;
using UI;
using UnityEngine;


public class BotSpawnerOnEvent : BotSpawnerWhenDestroyed
{
	private List<IBot> _bots = new List<IBot>();
	
	/// <summary>
	/// Overrides the base Start so no bot spawns until Spawn is called.
	/// </summary>
	protected override void Start()
	{
		_viewID = StartViewID;
	}

	/// <summary>
	/// Spawn(3) with 1 bot adds two; Spawn(1) with 3 destructs from the front until 1 remains; an
	/// equal count changes nothing.
	/// </summary>
	public void Spawn(int count)
	{
		if (count >= _bots.Count)
		{
			for (int i = _bots.Count; i < count; i++)
			{
				SpawnNewBot();
				_bots.Add(_bot);
			}
		}
		else
		{
			while (_bots.Count > count)
			{
				var damageCont = Game.Common.Iface.FindIface<IDamageController>(_bots[0]);
				_bots.RemoveAt(0);
				damageCont.Destruct(new DamageInfo());
			}
		}
	}

	/// <summary>
	/// Replaces the base respawn: the bot is only removed from the list, which finds nothing if
	/// Spawn already removed it.
	/// </summary>
	protected override void BotDestructed(IDamageController damageController, DamageInfo damageInfo)
	{
		damageController.DestructedEvent -= BotDestructed;
		_bots.RemoveAll(b => Game.Common.Iface.FindIface<IDamageController>(b) == damageController);
	}
}
