/*
 * Shows the hit points of the damage controllers found under the current player actor's root as
 * text, one line per controller. OnEnable subscribes to player-actor changes and loads the current
 * player at once. OnDisable passes null, so all controller handlers are detached and the list is
 * emptied. Each rebuild first unsubscribes the old set, then collects child controllers. It skips
 * the root's own controller and any controller whose object also has an EnergyShieldSystem. Any HP
 * change or destruction rewrites the whole text.
 */
using System.Collections.Generic;
using Game.Actor;
using UnityEngine;
using UnityEngine.UI;
using DamageController = Game.Damage.DamageController;
using IDamageController = Game.Damage.IDamageController;
using DamageInfo = Game.Damage.DamageInfo;
using EnergyShieldSystem = Game.Weapon.EnergyShieldSystem;



public class ActorDamageControllersList : MonoBehaviour
{
	IActor actor;
	private List<DamageController> damageControllers = new List<DamageController>();
	private Text _text;

	void Awake()
	{
		_text = GetComponent<Text>();
	}

	void OnEnable()
	{
		PlayerActor.InstanceChangedEvent += PlayerActorChanged;
		PlayerActorChanged (PlayerActor.instance);
	}

	void OnDisable()
	{
		PlayerActor.InstanceChangedEvent -= PlayerActorChanged;
		PlayerActorChanged (null);
	}

	void UpdateDamageControllersList()
	{
		// Handlers are removed before the list is cleared; otherwise old controllers would keep
		// calling into this component after an actor change.
		for (var i = 0; i < damageControllers.Count; i++)
		{
			damageControllers[i].HPChangedEvent -= OnDamage;
			damageControllers[i].DestructedEvent -= OnDestructed;
		}
		damageControllers.Clear();
		if (actor == null)
		{
			return;
		}
		// The results can include a controller on the root itself, which the loop below skips.
		var controllers = actor.root.gameObject.GetComponentsInChildren<DamageController>();
		foreach (DamageController cont in controllers)
		{
			var go = cont.gameObject; 
			if (go == actor.root.gameObject)
			{
				continue;
			}
			var energyShieldSystem = go.GetComponent<EnergyShieldSystem>();
			if (energyShieldSystem != null)
			{
				continue;
			}
			
			damageControllers.Add(cont);
			cont.HPChangedEvent += OnDamage;
			cont.DestructedEvent += OnDestructed;
		}
		UpdateHP();
	}

	
	void OnDamage(IDamageController damageController, DamageInfo damageInfo)
	{
		UpdateHP();
	}

	void OnDestructed(IDamageController damageController, DamageInfo damageInfo)
	{
		UpdateDamageControllersList();
		// The rebuild may find the destroyed controller again, so it is also dropped from the
		// displayed list here.
		damageControllers.Remove(damageController as DamageController);
		UpdateHP();
	}
	
	private void UpdateHP()
	{
		_text.text = GetHPs();
	}
	
	private string GetHPs()
	{
		string hps = string.Empty;
		for (int i = 0; i < damageControllers.Count; ++i)
		{
			DamageController dc = damageControllers[i];
			// Each entry reads like "Arm: 40 \n", using the object name and current hp.
			hps += string.Format("{0}: {1} \n", dc.gameObject.name, dc.hp);
		}
		return hps;
	}
	void PlayerActorChanged(IActor playerActor)
	{
		actor = playerActor;
		UpdateDamageControllersList();
	}
}
