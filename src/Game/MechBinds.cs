/*
 * Holds the scene references a mech exposes to its add-ons: skeleton bones, renderers, LOD meshes,
 * audio sources and corpse prefabs. The static lookups find it on a given object or its direct
 * parent, or on an actor's root. Components implementing the nested dependant interface receive it
 * through UpdateBinds.
 */
using UnityEngine;
using Game.Damage;
using Game.LOD;
using Game.Common;
using Game.Actor;

namespace Game
{
	[RequireComponent(typeof(Mech))]
	public class MechBinds : MonoBehaviour, IInitialSetup
	{
		[Header("Base links")]
		[Tooltip("GameObject root.")]
		public Transform BaseRoot;
		public Transform BonePelvis;
		public Transform BoneTower;
		public SkinnedMeshRenderer SkinnedMechRender;
		public Material Material;
		public DOTController DOTController;

		[Header("LODs")]
		public LODController LODController;
		public SkinnedMeshRenderer[] CombinedMeshLODs;

		[Header("AudioSources")]
		[Tooltip("Typically point at BonePelvis.")]
		public AudioSource MoveAudioSource;

		[Tooltip("Typically point at Tower.")]
		public AudioSource RotateAudioSource;

		[Tooltip("Typically point at Root.")]
		public AudioSource LandingAudioSource;

		[Tooltip("Typically point at Head.")]
		public AudioSource AbilityAudioSource;

		[Header("Corpse")]
		public Vector3 RescueCapsoleLaunchLocalPos;
		public GameObject RescueCapsulePrefab;
		public GameObject RagdollPrefab;

		/// <summary>
		/// Looks on the object first and then on its immediate parent only, so a binds component
		/// two or more levels up is not found. A null object gives null.
		/// </summary>
		public static MechBinds GetMechBinds (GameObject go)
		{
			if (go == null)
				return null;
			var binds = go.GetComponent<MechBinds> ();
			if (binds == null && go.transform.parent != null) {
				var mech = go.transform.parent.gameObject;
				binds = mech.GetComponent<MechBinds>();
			}
			return binds;
		}

		public static MechBinds GetMechBinds(IActor actor)
		{
			if (actor != null)
				return (actor as Actor.Actor).root.gameObject.GetComponent<MechBinds>();
			return null;
		}

		[ContextMenu ("InitialSetup")]
		public void InitialSetup()
		{
		}

		public interface IMechBindsDependant
		{
			void UpdateBinds (MechBinds binds);
		}
	}
}
