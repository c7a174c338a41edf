/*
 * Keeps one bot alive at this object's position and rotation, spawning a replacement from a random
 * prefab whenever it is destroyed. Each spawn assigns the next network view ID and then activates
 * the bot. Disabling or destroying the spawner removes the current bot.
 */
using BattleMechs.Client.STE.ClientServerCommand;
using Game.Actor;
using Game.Damage;
using Game.Equipment;
using Game.Match;
using Game.Network;
using Game.UI;
using UI;
using UnityEngine;

// BotSpawnerWhenDestroyed - Spawner generate new bot when old died.
public class BotSpawnerWhenDestroyed : MonoBehaviour
{
	public GameObject[] botPrefab;
	protected IBot _bot;
	/// <summary>
	/// Advances only when the bot has a photonView, so with StartViewID 2 the networked bots get 2,
	/// 3, 4 in spawn order.
	/// </summary>
	protected int _viewID;

	public int StartViewID = 2;

	protected virtual void Start()
	{
		_viewID = StartViewID;
		SpawnNewBot();
	}

	private void OnDisable()
	{
		ClearPersistance();
	}

	/// <summary>
	/// Unsubscribes before destroying the actor, so a destruction event raised during teardown no
	/// longer reaches BotDestructed and spawns a replacement.
	/// </summary>
	private void ClearPersistance()
	{
		if (_bot != null)
		{
			var damageCont = Game.Common.Iface.FindIface<IDamageController>(_bot);
			if (damageCont != null)
				damageCont.DestructedEvent -= BotDestructed;

			var activeActor = (Game.Common.Iface.FindIface<IActor>(_bot) as Actor);

			Destroy(activeActor.gameObject);

			_bot = null;
		}
	}

	private void OnDestroy()
	{
		ClearPersistance();
	}

	/// <summary>
	/// _bot is overwritten without destroying the previous bot. Activation comes last so the view
	/// ID is set first.
	/// </summary>
	protected void SpawnNewBot()
	{
		_bot = SpawnBotGO();
		var damageController = Game.Common.Iface.FindIface<IDamageController>(_bot);
		damageController.DestructedEvent += BotDestructed;

		var activeActor = Game.Common.Iface.FindIface<IActor>(_bot);
		activeActor.name = _bot.name;
		(activeActor as Mech).inventoryId = _bot.mechId;
		activeActor.root.position = transform.position;
		activeActor.root.rotation = transform.rotation;
		
// BotSpawnerWhenDestroyed :: назначаем каждому боту уникальный viewID
		var network = Game.Common.Iface.FindIface<Game.ActorNetwork.IActorNetwork>(_bot);
		if (network != null)
		{
			var pView = network.photonView;
			if (pView != null)
			{
				pView.viewID = _viewID;
				_viewID++;
			}
		}
// BotSpawnerOnEvent - Activate after NetWork Initialized
		_bot.Activate();
	}

	/// <summary>
	/// The Application.isPlaying check keeps a destruction during play-mode exit from spawning a
	/// new bot.
	/// </summary>
	protected virtual void BotDestructed(IDamageController damageController, DamageInfo damageInfo)
	{
		damageController.DestructedEvent -= BotDestructed;
        if (Application.isPlaying)
            SpawnNewBot();
	}

	/// <summary>
	/// Random.Range with int bounds excludes the maximum, so any prefab index can be chosen; an
	/// empty array fails.
	/// </summary>
	private IBot SpawnBotGO()
	{
// BotSpawnerWhenDestroyed :: если ботов несколько выбираем рандомную модель
		var go = Instantiate(botPrefab[Random.Range(0, botPrefab.Length)]);
		return Game.Common.Iface.FindIface<IBot>(go);
	}
}
