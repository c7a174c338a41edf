/*
 * A mech shown in the hangar, exposing its id, slot offset, root transform, equipment slots,
 * capture setup and skin. Awake builds a MechEquipmentSlotCollection from the MechPorts
 * component's ports and the serialized config, then caches the GameObject and Transform. Before
 * Awake, root and Gameobject return null. Setting SkinId swaps the shared material on the child
 * skinned renderers.
 */
using System;
using Game.Actor;
using Game.Common;
using Game.Equipment;
using Game.Resource;
using Game.Skin;
using GameUI;
using UnityEngine;

[AddComponentMenu("Game/Mech/HangarMech")]
public class HangarMech : MonoBehaviour, IHas<IEquipmentSlotCollection>, ICapture3DView, IRenderable, ISkinnable, IHangarMech, IHasRoot, IHasGameobject
{
	public string id
	{
		get { return _id; }
	}

	public float GarageSlotOffset
	{
		get { return _garageSlotOffset; }
	}

	public Transform root
	{
		get { return _transform; }
	}

	public GameObject Gameobject
	{
		get { return _gameObject; }
	}

	IEquipmentSlotCollection IHas<IEquipmentSlotCollection>.iface
	{
		get { return _equipmentSlotCollection; }
	}

	private void Awake()
	{		
		_equipmentSlotCollection = InitEquipmentSlotCollection();
		_gameObject = gameObject;
		_transform = transform;
	}

	private void OnDestroy()
	{
		_equipmentSlotCollection = null;
	}
	
	public CaptureSetup Get3DCaptureSetup()
	{
		return _mechCaptureSetup;
	}

	public void Set3DCaptureSetup(CaptureSetup original)
	{
		_mechCaptureSetup = original;
	}

	private IEquipmentSlotCollection InitEquipmentSlotCollection()
	{
		var mechPorts = GetComponent<MechPorts>();
		// Without a MechPorts component, the collection is built with a null mapping.
		var mapping = mechPorts != null ? mechPorts.ports : null;

		return new MechEquipmentSlotCollection(mapping, mechEquipmentSlotCollectionConfig){actor = null};
	}

	[SerializeField] private CaptureSetup _mechCaptureSetup;
	[SerializeField] private string _id;
	[SerializeField] private string _skinId;
	[SerializeField] private float _garageSlotOffset;

	private Transform _transform;
	private GameObject _gameObject;
	private IEquipmentSlotCollection _equipmentSlotCollection;

	[SerializeField]
	[Obsolete]
	protected MechEquipmentSlotCollection.Config mechEquipmentSlotCollectionConfig;

	public SkinnedMeshRenderer[] SkinnedMeshRenderers
	{
		// Each access runs a new search, and it skips inactive children.
		get { return gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(); }
	}

	public string SkinId
	{
		get { return _skinId; }
		// The setter ignores a null or empty id, the current id, and the case where no skin
		// provider instance exists. _skinId changes only after a material is found for the new id.
		set
		{
			//check if skin should be replaced
			if (string.IsNullOrEmpty(value) || _skinId.Equals(value) || ResourceProvider<ISkin>.instance == null)
			{
				return;
			}
			
			Material replacementMat = Mech.GetSkin(value);
			if (replacementMat == null)
			{
				//trying to set unknown skin id.
				return;
			}

			//apply new skin
			_skinId = value;
			SkinnedMeshRenderer[] skinnableRenderers = SkinnedMeshRenderers;
			for (int i = 0; i < skinnableRenderers.Length; i++)
			{
				if (!skinnableRenderers[i].sharedMaterial.Equals(replacementMat))
				{
					// Assigning sharedMaterial changes the material the renderer shares, without
					// creating a per-renderer copy. The Equals check above skips renderers that
					// already use it.
					skinnableRenderers[i].sharedMaterial = replacementMat;
				}
			}
		}
	}
}
