/*
 * Shows one mech in a 3D garage slot. Assigning mech releases the pending load and tears down the
 * current instance, then asks MechsInstancesCache for a new one; the load callback parents it to
 * the spawn point and applies skin, offset, scale and fade materials. Slot transforms supply
 * anchor points to the list, a collider answers ray picks, and equipment can be mounted on the
 * loaded mech's slots. Shading writes one fade value to every tracked renderer's material.
 */
using System;
using System.Collections.Generic;
using GameUI;
using UnityEngine;

using Scripts.Utils;
using Game.Core;
using Game.Common;
using Game.Actor;
using Game.Equipment;
using Game.LOD;
using Game.ObjectCache;

namespace GameUI
{
	public class Garage3DSlot : MonoBehaviour
	{
		/// <summary>
		/// Handle from the instance cache for the pending load; it is released when the load
		/// completes or the mech changes.
		/// </summary>
		MechResourceHolder _mechLoadHolder;
		public IHasRoot mechInstance {get; private set;}
		/// <summary>
		/// Renderers whose materials were set up for fading; cleared whenever the instance is torn
		/// down.
		/// </summary>
		private List<Renderer> _renderers = new List<Renderer>();

		MechFullInfo _mech;
		float _shadingValue = 0.0f;

		[SerializeField]
		Transform _mechSpawnPoint;

		[SerializeField]
		Transform _emptySlotCameraLookAtPoint;

		[SerializeField]
		Transform _slotButtonsPoint;

		[SerializeField]
		Transform _slotTextsPoint;

		[SerializeField]
		Collider _selectionTriggerCollision;

		/// <summary>
		/// Height to scale a loaded mech to; zero or less keeps its natural scale.
		/// </summary>
		[SerializeField]
		float _targetMechSize = 0f;

		[SerializeField]
		Shader _shadingShader;

		[SerializeField]
		Color _fadeColor;

		const string FadeParamName = "_FadeParam";
		const string FadeColorName = "_FadeColor";

		int FadeParamID;
		int FadeColorID;

		public Garage3DSlot()
		{
			mechInstance = null;
		}

		public void Awake()
		{
			// IDs are looked up once so each fade update can set the property by ID.
			FadeParamID = Shader.PropertyToID(FadeParamName);
			FadeColorID = Shader.PropertyToID(FadeColorName);
		}

		private void LoadMech(MechFullInfo mechToLoad)
		{
			if (mechToLoad != null)
			{
				_mechLoadHolder = MechsInstancesCache.instance.GetMechInstance(mechToLoad, (IHasRoot loadedMech) =>
				{
					// If an instance is present when the callback runs, it is torn down as in the
					// mech setter before the loaded one takes its place.
					if (mechInstance != null)
					{
						ReturnMaterials();
						mechInstance.root.localScale = Vector3.one;
						if (ApplicationContext.QualityService.GetQualityProperties<CommonQualityProperties>().UseMechCacheInHangar)
						{
							MechsInstancesCache.instance.DisposeMechInstance(mechInstance);
						}
						else
						{
							MechsInstancesCache.instance.DestroyCache(_mech);
							ApplicationContext.ResourceReleaseService.Unload();
						}
					}

					mechInstance = loadedMech;

					if (mechInstance != null)
					{
						var skinnable = Iface.FindIface<ISkinnable>(mechInstance);
						// Skin is written only when it differs from the one the instance already
						// has.
						if(!skinnable.SkinId.Equals(mechToLoad.SkinId))
						{
							skinnable.SkinId = mechToLoad.SkinId;
						}

						// Parented under the spawn point with zero rotation and lifted by the
						// mech's own GarageSlotOffset.
						mechInstance.root.parent = _mechSpawnPoint;

						Vector3 pos = Vector3.zero;

						IHangarMech mechGarageSlot = Iface.FindIface<IHangarMech>(mechInstance);
						pos.y = mechGarageSlot.GarageSlotOffset;

						mechInstance.root.localPosition = pos;
						mechInstance.root.localRotation = Quaternion.identity;

						if(_targetMechSize > 0)
						{
							ScaleMechInstanceToHeight(_targetMechSize);
						}

						// Equipment already mounted on the instance takes the mech's skin.
						mechSlots = Iface.FindIface<IEquipmentSlotCollection>(mechInstance);
						if(mechSlots != null)
						{
							for(var i = 0; i < mechSlots.count; i++)
							{
								if(mechSlots[i].equipment != null)
								{
									mechSlots[i].equipment.skinId = mechToLoad.SkinId;
								}
							}
						}

						IRenderable renderables = Iface.FindIface<IRenderable>(mechInstance);

						// Each skinned renderer gets fade setup and keeps updating its bounds off
						// screen; UpdateShade then applies the slot's current shading value.
						foreach (var renderer in renderables.SkinnedMeshRenderers)
						{
							AddShadingMaterial(renderer);
							renderer.updateWhenOffscreen = true;
						}

						UpdateShade();
					}

					_mechLoadHolder.SafeRelease();
				});

			}
		}

		public MechFullInfo mech
		{
			set
			{
				// Release the pending load, then reset fade and scale on the old instance. It is
				// handed back to the cache, or its cache entry is dropped when hangar caching is
				// off. Only then is state cleared and the new mech loaded; null leaves the slot
				// empty.
				_mechLoadHolder.SafeRelease();
				if (mechInstance != null)
				{
					ReturnMaterials();
					mechInstance.root.localScale = Vector3.one;
					if (ApplicationContext.QualityService.GetQualityProperties<CommonQualityProperties>().UseMechCacheInHangar)
					{
						MechsInstancesCache.instance.DisposeMechInstance(mechInstance);
					}
					else
					{
						MechsInstancesCache.instance.DestroyCache(_mech);
						ApplicationContext.ResourceReleaseService.Unload();
					}
				}

				_mech = value;
				mechSlots = null;
				_renderers.Clear();
				mechInstance = null;
				LoadMech(value);
			}
		}

		public IEquipmentSlotCollection mechSlots { get; private set; }

		public float mechShadingValue
		{
			get
			{
				return _shadingValue;
			}
			set
			{
				_shadingValue = value;
				UpdateShade();
			}
		}

		public Vector3 spawnPoint
		{
			get
			{
				// Anchors fall back to the slot's own position when their transform is unassigned;
				// the list reads them to derive slot spacing.
				if (_mechSpawnPoint != null)
				{
					return _mechSpawnPoint.position;
				}
				return transform.position;
			}
		}

		public Vector3 spawnPointDir
		{
			get
			{
				if (_mechSpawnPoint != null)
				{
					return _mechSpawnPoint.position;
				}
				return transform.position;
			}
		}

		public Vector3 buttonsPoint
		{
			get
			{
				if (_slotButtonsPoint != null)
				{
					return _slotButtonsPoint.position;
				}
				return transform.position;
			}
		}

		public Vector3 textPoint
		{
			get
			{
				if (_slotTextsPoint != null)
				{
					return _slotTextsPoint.position;
				}
				return transform.position;
			}
		}

		public Collider selectionTriggerCollision
		{
			get
			{
				return _selectionTriggerCollision;
			}
		}

		public void SetSpawnPointZ(float val)
		{
			// Only the local z changes; unlike the getters, this reads _mechSpawnPoint directly
			// with no fallback.
			var v = _mechSpawnPoint.localPosition;
			v.z = val;
			_mechSpawnPoint.localPosition = v;
		}

		void UnmountAllEquipmentObjects()
		{
			if(mechSlots != null)
			{
				for(int i = 0; i < mechSlots.count; i++)
				{
					// Every equipment slot is emptied, and whatever Mount(null) returns is
					// deactivated as a CachedObject.
					IEquipment eq = mechSlots[i].Mount(null);
					if(eq != null)
					{
						(eq as CachedObject).Deactivate();
					}
				}
			}
		}

		public void UnmountFromMechSlot(int slotIdx)
		{
			if(mechSlots != null)
			{
				IEquipment eq = mechSlots[slotIdx].Mount(null);
				if(eq != null)
				{
					(eq as CachedObject).Deactivate();
				}
			}
		}

		public void MountToMechSlot(int slotIdx, EquipmentFullInfo slotEq)
		{
			// Nothing happens until a loaded instance has set mechSlots; the slot is emptied
			// first, so a null slotEq leaves it empty.
			if(mechSlots != null)
			{
				UnmountFromMechSlot(slotIdx);
				if(slotEq != null)
				{
					mechSlots[slotIdx].Mount(slotEq.MakeClientMechEquipment());
				}
			}
		}

		public void MountToMechSlots(List<EquipmentFullInfo> slotsEq)
		{
			if(mechSlots != null)
			{
				// Entries map to equipment slots by index, and only as many slots as the list has
				// entries are changed.
				for(int i = 0; i < slotsEq.Count; i++)
				{
					UnmountFromMechSlot(i);
					var info = slotsEq[i];
					if(info != null)
					{
						mechSlots[i].Mount(info.MakeClientMechEquipment());
					}
				}
			}
		}

		public bool IsSelected(Ray selectionRay)
		{
			if(_selectionTriggerCollision == null)
			{
				return false;
			}

			RaycastHit hit = new RaycastHit();
			// Collider.Raycast tests only this slot's collider, at unlimited distance.
			if(_selectionTriggerCollision.Raycast(selectionRay, out hit, Single.MaxValue))
			{
				return true;
			}

			return false;
		}

		public void ScaleMechInstanceToHeight(float targetHeight)
		{
			if (mechInstance == null)
				return;

			// A non-positive height resets the scale to one.
			if (targetHeight <= 0)
			{
				mechInstance.root.localScale = Vector3.one;
				return;
			}

			var renderables  = Iface.FindIface<IRenderable>(mechInstance);
			var renderers = renderables.SkinnedMeshRenderers;
			if (renderers.Length <= 0)
				return;

			// Bounds of all skinned renderers are merged for the overall height; a target of 2
			// over a height of 4 gives a uniform scale of 0.5.
			Bounds bounds = renderers[0].bounds;

			for (int i = 1; i < renderers.Length; ++i)
			{
				bounds.Encapsulate(renderers[i].bounds);
			}

			// The scale is computed from the bounds' height; bounds are in world space, so any
			// scale already applied is included.
			float scale = targetHeight / bounds.size.y;
			mechInstance.root.localScale = new Vector3(scale, scale, scale);
		}

		#region Shading
		private void ReturnMaterials()
		{
			foreach (var renderer in _renderers)
			{
				if (renderer != null)
				{
					// Fade is reset to zero on each tracked material before the instance leaves
					// this slot.
					renderer.material.SetFloat(FadeParamID, 0.0f);
				}
			}
			_renderers.Clear();
		}

		private void AddShadingMaterial(Renderer r)
		{
			// Reading material gives the renderer its own copy, so the keyword, fade colour and
			// zero fade affect this mech only.
			if (!r.material.IsKeywordEnabled("_SHADE"))
				r.material.EnableKeyword("_SHADE");

			r.material.SetColor(FadeColorID, _fadeColor);
			r.material.SetFloat(FadeParamID, 0.0f);
			_renderers.Add(r);
		}

		private void UpdateShade()
		{
			UpdateShade(_shadingValue);
		}

		private void UpdateShade(float shade)
		{
			// Fade is clamped to 0..1 and stays 0 without a shading shader. Here sharedMaterial is
			// the per-renderer copy created when material was read in AddShadingMaterial.
			var fade = _shadingShader == null ? 0f : Mathf.Clamp01(shade);
			foreach (var renderer in _renderers)
			{
				if (renderer != null)
				{
					renderer.sharedMaterial.SetFloat(FadeParamID, fade);
				}
			}
		}
		#endregion Shading

		void OnDestroy()
		{
			// Resets fade on the tracked materials and drops the references to the mech, its
			// instance and its equipment slots.
			ReturnMaterials();
			_mech = null;
			mechInstance = null;
			mechSlots = null;
		}
	}
}
