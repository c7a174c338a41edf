using System.Collections.Generic;
using Game.Actor;
using Game.Camera;
using Game.Team;
using UnityEngine;

/// <summary>
/// Decides what the battle camera follows: the player's actor while it lives; after its death,
/// one of its living teammates, stepped through with Next/PrevSpectator; and while the player
/// picks a spawn point, the point given to SetupBindTransform.
/// </summary>
public class SpectatorController : MonoBehaviour
{
	public static SpectatorController instance { get; private set; }

	private IActor _spectated;

	private void Awake()
	{
		instance = this;
		PlayerActor.InstanceChangedEvent += OnPlayerActorChanged;
		CameraController.InstanceChangedEvent += OnCameraControllerChanged;
	}

	private void Start()
	{
		OnPlayerActorChanged(PlayerActor.instance);
	}

	private void OnDestroy()
	{
		PlayerActor.InstanceChangedEvent -= OnPlayerActorChanged;
		CameraController.InstanceChangedEvent -= OnCameraControllerChanged;
		if (instance == this)
			instance = null;
	}

	public void NextSpectator()
	{
		StepSpectator(1);
	}

	public void PrevSpectator()
	{
		StepSpectator(-1);
	}

	public void SetupBindTransform(Transform bindTransform)
	{
		_spectated = null;
		Bind(bindTransform);
	}

	private void OnPlayerActorChanged(IActor playerActor)
	{
		if (playerActor != null && playerActor.actorState != ActorState.Destructed)
		{
			_spectated = playerActor;
			Bind(playerActor.root);
		}
	}

	private void OnCameraControllerChanged(ICameraController cameraController)
	{
		if (_spectated != null)
			Bind(_spectated.root);
	}

	/// <summary>
	/// Steps through the living actors of the player's team, wrapping around; with none alive
	/// the camera stays where it is.
	/// </summary>
	private void StepSpectator(int step)
	{
		var candidates = GetSpectatableActors();
		if (candidates.Count == 0)
			return;
		int index = candidates.IndexOf(_spectated);
		index = index < 0 ? (step > 0 ? 0 : candidates.Count - 1) : (index + step + candidates.Count) % candidates.Count;
		_spectated = candidates[index];
		Bind(_spectated.root);
	}

	private static List<IActor> GetSpectatableActors()
	{
		var result = new List<IActor>();
		var match = Game.Match.Match.instance;
		var team = match != null ? match.team : null;
		if (team == null)
			return result;
		var members = team.Members;
		for (int i = 0; i < members.Count; i++)
		{
			var actor = members[i] as IActor;
			if (actor != null && actor.root != null && actor.actorState == ActorState.Active)
				result.Add(actor);
		}
		return result;
	}

	private static void Bind(Transform bindTransform)
	{
		var cameraController = CameraController.instance as ThirdPersonCameraController;
		if (cameraController != null && bindTransform != null)
			cameraController.bindTransform = bindTransform;
	}
}
