/*
 * Shows a scrolling row of mechs in 3D. A fixed pool of slot objects is made once, and one float
 * scroll value drives both the camera and which mechs the slots hold. The integer part of the
 * scroll value picks the first mech index (minus slotsOffset) put into the slots, and only the
 * fraction moves the camera, so the row seems to slide while the slots stay put. Assigning mechs
 * or changing rightConstrainExtent recomputes the visible width, the camera distance and the
 * scroll bounds. Snapping runs as a coroutine that eases the scroll value toward a whole-number
 * target and raises events, and a selection mark follows the selected mech's spawn point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Core;

namespace GameUI
{
	/// <summary>
	/// Itemas list in real 3d world
	/// </summary>
	public class Garage3DMechList : MonoBehaviour 
	{
		public Vector3 startPos;
		public Vector3 shift;
		/// <summary>
		/// Slot that shows the mech at the integer scroll value; with the default of 1 and scroll
		/// 0, the slot range starts at mech index -1.
		/// </summary>
		public int slotsOffset = 1;
		public string slotPrefab;

		/// <summary>
		/// Bounds, in slot widths, for how much of the row the camera fits;
		/// UpdateCameraAndConstrains clamps mech count plus rightConstrainExtent into this range.
		/// </summary>
		public float minSlotsViewSize = 2.0f;
		public float maxSlotsViewSize = 3.5f;

		/// <summary>
		/// Snapping ends once the scroll is within this distance of its target and then jumps
		/// exactly onto it. scrollPerioud is the number of seconds between snap steps and is read
		/// once when a snap coroutine starts.
		/// </summary>
		public float scrollStopEpsilon = 0.1f;
		public float scrollPerioud = 0.03f;

		/// <summary>
		/// Pool of _slotCount slot objects that CreateSlots makes once; after that, mechs are moved
		/// between the slots and the slots themselves are never moved.
		/// </summary>
		Garage3DSlot[] slots;

		Vector3 _zeroUIButtonsPos = Vector3.zero;
		Vector3 _zeroUITextsPos = Vector3.zero;
		Vector3 _zeroSpawnPointPos = Vector3.zero;
		Vector3 _zeroRootPos = Vector3.zero;
		/// <summary>
		/// Vector from slot 1's spawn point to slot 0's, so subtracting frac * _slotStep moves the
		/// camera toward higher slots.
		/// </summary>
		Vector3 _slotStep = Vector3.zero;
		/// <summary>
		/// Number of slot widths the camera currently fits; it starts at 1 so that Awake applies
		/// minSlotsViewSize.
		/// </summary>
		float _viewSize = 1f;
		/// <summary>
		/// Offset subtracted from the camera's base position to back it off far enough that
		/// _viewSize slots fit.
		/// </summary>
		Vector3 _camShift = Vector3.zero;
		/// <summary>
		/// Mech index, not slot index, that the selection mark follows; a negative value hides the
		/// mark.
		/// </summary>
		int _selectedSlotIdx = -1;

		public Transform centerCameraPos;
		public Transform leftCameraPos;
		public Transform bgRootTransform;
		public Camera listCamera;
		public Transform leftBottomBorderTransform;
		public Transform centerTransform;

		/// <summary>
		/// Slots farther than this from the middle slot stay empty, so with 15 slots only slots 4
		/// to 10, seven in all, receive mechs.
		/// </summary>
		int _maxVisibleCachedMechs = 3;
		int _slotCount = 15;

		public bool setNeightborsGhost = false;
             
		public enum CameraAlign
		{
			Left,
			Center
		}
		public CameraAlign cameraAlign;

		public GameObject selectionMarkPrefab;
		private List<MechFullInfo> _mechs;
		Transform _selectionMarkTransform;

		public event Action<Garage3DMechList> onScrollValueChanged;
		public event Action<Garage3DMechList> onSnapped;
		public event Action<Garage3DMechList> onStartSnapping;

		public void ApplySettings(Garage3DMechListSettings settings)
		{
			// Slots must exist before their spawn points are shifted below; CreateSlots does
			// nothing if they already exist.
			CreateSlots();
			ClearSettings();
			cameraAlign = settings.cameraAlign;
			minSlotsViewSize = settings.minSlotsViewSize;
			maxSlotsViewSize = settings.maxSlotsViewSize;
			scrollStopEpsilon = settings.scrollStopEpsilon;
			scrollPerioud = settings.scrollPerioud;
			selectionMarkPrefab = settings.selectionMarkPrefab;
			setNeightborsGhost = settings.setNeightborsGhost;
			foreach (Garage3DSlot slot in slots)
			{
				slot.SetSpawnPointZ(settings.mechZshift);
			}
			// Awake is called again so slot step, zero positions and the selection mark are
			// recomputed from the new settings and the shifted spawn points; each call instantiates
			// another selection mark.
			Awake();
		}

		private void ClearSettings()
		{
			_scrollValue = 0f;
		}

		private void CreateSlots()
		{
			if (slots == null)
			{
				slots = new Garage3DSlot[_slotCount];

				GameObject pref = Resources.Load(slotPrefab) as GameObject;
				for (int i = 0; i < slots.Length; i++)
				{
					// Each slot is placed at startPos + shift * i and then parented with
					// worldPositionStays false, so that value becomes its local position under
					// bgRootTransform.
					GameObject instance = GameObject.Instantiate(pref, startPos + shift * i, Quaternion.identity);
					slots[i] = instance.GetComponent<Garage3DSlot>();
					slots[i].transform.SetParent(bgRootTransform, false);
				}
			}
		}

		private void Awake()
		{
			// Without an assigned background root, the slots and the selection mark are parented
			// to this object.
			if (bgRootTransform == null)
			{
				bgRootTransform = transform;
			}

			CreateSlots();

			// Slot step and zero anchors come from slots 0 and 1; with fewer than two slots they
			// stay zero and every anchor collapses to one point.
			if (slots.Length > 1)
			{
				_slotStep = slots[0].spawnPoint - slots[1].spawnPoint;
				_zeroSpawnPointPos = slots[0].spawnPoint;
				_zeroUIButtonsPos = slots[0].buttonsPoint;
				_zeroUITextsPos = slots[0].textPoint;
			}

			// Matches the start index that PutMechsToSlots uses at scroll 0, so the anchor getters
			// are consistent before any mechs are assigned.
			_startIndex = -slotsOffset;

			if (selectionMarkPrefab != null)
			{
				GameObject markInstance = GameObject.Instantiate(selectionMarkPrefab);
				_selectionMarkTransform = markInstance.transform;
				_selectionMarkTransform.parent = bgRootTransform;
				markInstance.SetActive(false);
			}

			// On the first Awake _viewSize is 1, so the camera is set up for minSlotsViewSize, and
			// the current scroll value is applied through the setter.
			if (_viewSize < minSlotsViewSize)
			{
				SetupCameraDistance(minSlotsViewSize);
			}
		}

		public void OnEnable()
		{
			// The snap coroutine runs on an outside runner, so one may still be tracked; a new
			// one, settling on the nearest whole index, starts only if none is.
			if (_snapCoroutine == null)
			{
				StartAutoSnap();
			}
		}

		public void OnDisable()
		{
			StopSnaping();
		}

		#region Scrolling
		int _startIndex = 0;
		public float scrollValue
		{
			get
			{
				return _scrollValue;
			}
			set 
			{
				// The value is clamped to the bounds from SetupListConstrains and then split: the
				// integer part chooses which mechs fill the slots and the fraction places the
				// camera. For 2.3, the slots are refilled from mech 2 - slotsOffset and the camera
				// sits 0.3 slot steps past its base.
				float constrainedValue = Mathf.Clamp(value, _leftScrollValueConstrain, _rightScrollValueConstrain);
				int roundValue = (int)constrainedValue;
				// The old value is read before it is overwritten, so slots reload only when the
				// integer part changes, not on every fractional step.
				bool roundChanged = (int)_scrollValue != roundValue;

				float otherValue = constrainedValue - roundValue;
				listCamera.transform.position = _zeroRootPos - otherValue * _slotStep - _camShift;

				_scrollValue = constrainedValue;

				if(roundChanged)
				{
					PutMechsToSlots(roundValue - slotsOffset);
				}

				UpdateShade();
				UpdateSelectionMarkPos();
				
				if(onScrollValueChanged != null)
				{
					onScrollValueChanged(this);
				}
			}
		}

		/// <summary>
		/// Empties every slot, then gives slot i mech startMechIndex + i when that index exists and
		/// the slot is within _maxVisibleCachedMechs of the middle slot. Example: startMechIndex -1
		/// gives slot 4 mech 3 through slot 10 mech 9, limited by the list length. _startIndex is
		/// updated even with no mechs so the anchor getters stay consistent.
		/// </summary>
		void PutMechsToSlots(int startMechIndex)
		{
			ClearAllSlots();
			_startIndex = startMechIndex;
			if(_mechs == null)
			{
				return;
			}

			int centerSlot = _slotCount / 2;
			for(int i = 0 ; i < slots.Length; i ++)
			{
				Garage3DSlot slot = slots[i];

				int index = startMechIndex + i;
				if(index < 0 || index >= _mechs.Count)
				{
					continue;
				}
				int slotIndFromToCenter = Math.Abs(centerSlot - i);
				if(slotIndFromToCenter <= _maxVisibleCachedMechs)
				{
					slot.mech = _mechs[index];
				}
			}
		}

		void ClearAllSlots()
		{
			foreach(Garage3DSlot slot in slots)
			{
				slot.mech = null;
			}
		}

		public List<MechFullInfo> mechs
		{
			get
			{
				return _mechs;
			}
			set
			{
				// Any assignment, including null from Clear, empties all slots first; with null,
				// the bounds and camera keep their previous values because
				// UpdateCameraAndConstrains returns early.
				_mechs = value;
				for (int i = 0; i < slots.Length; i++)
				{
					slots[i].mech = null;
				}
				UpdateCameraAndConstrains();

				// Slots are refilled at the current integer scroll without moving the camera.
				int index = (int)_scrollValue;
				if(_mechs != null)
				{
					PutMechsToSlots(index - slotsOffset);
				}

				UpdateShade();
				UpdateSelectionMarkPos();
			}
		}
		float _scrollValue = 0f;
		float _leftScrollValueConstrain = 0f;
		float _rightScrollValueConstrain = 0f;
		/// <summary>
		/// Extra scroll range, in slots, past the last mech; it also counts toward the view size.
		/// </summary>
		float _rightConstrainExtent = 0;
		public float rightConstrainExtent
		{
			get
			{
				return _rightConstrainExtent;
			}
			set
			{
				_rightConstrainExtent = value;
				UpdateCameraAndConstrains();
				// Self-assignment re-clamps the scroll into the new bounds and re-applies the
				// camera position, the slots and the shading.
				scrollValue = scrollValue;
			}
		}
		#endregion

		/// <summary>
		/// View size is mech count plus extent, clamped to the min and max; with the defaults, 1
		/// mech gives 2 and 10 mechs give 3.5. The bounds are computed after it because the Left
		/// bound reads the new _viewSize.
		/// </summary>
		void UpdateCameraAndConstrains()
		{
			if(_mechs == null)
			{
				return;
			}
			SetupCameraDistance(Mathf.Clamp(_mechs.Count + _rightConstrainExtent, minSlotsViewSize, maxSlotsViewSize));
			SetupListConstrains();
		}

		void SetupListConstrains()
		{
			_leftScrollValueConstrain = 0;
			// Center lets every mech reach the middle, so 5 mechs give a right bound of 4. Left
			// stops when the row's end reaches the right edge, so 5 mechs with a view of 3.5 give
			// 1.5. Neither bound goes below 0.
			switch(cameraAlign)
			{
				case CameraAlign.Center:
					_rightScrollValueConstrain = Mathf.Max(0f, _mechs.Count + _rightConstrainExtent - 1);
					break;
				case CameraAlign.Left:
					_rightScrollValueConstrain = Mathf.Max(0f, _mechs.Count - _viewSize + _rightConstrainExtent);
					break;
			}
		}

		void SetupCameraDistance(float viewSizeInSlots)
		{
			_viewSize = viewSizeInSlots;

			if(listCamera != null)
			{
				Rect safeArea = SetCanvasBounds.GetSafeArea();
				// width is the world width of viewSizeInSlots slots. toBorder turns half of it
				// into a half-height, using the camera's pixel aspect adjusted for the screen area
				// outside the safe area. distToBorder is how far back the camera must sit for that
				// half-height to fill half its vertical field of view.
				float width = _slotStep.magnitude * viewSizeInSlots;
				
				float toBorder = 0.5f * width / (listCamera.pixelWidth - (Screen.width - safeArea.width)) * (listCamera.pixelHeight + (Screen.height - safeArea.height));
				float distToBorder = toBorder / Mathf.Tan(Mathf.Deg2Rad * listCamera.fieldOfView * 0.5f);

				switch(cameraAlign)
				{
					// Left alignment also moves the camera right by half the width and up by the
					// half-height along the border's axes, so leftCameraPos ends up at the view's
					// left bottom rather than its centre.
					case CameraAlign.Left:
						_zeroRootPos = leftCameraPos.localPosition;
						_camShift = (distToBorder * leftBottomBorderTransform.forward) 
							- (width / 2f * leftBottomBorderTransform.right) 
							- (toBorder * leftBottomBorderTransform.up);
						break;
					case CameraAlign.Center:
						_zeroRootPos = centerCameraPos.localPosition;
						_camShift = (distToBorder * centerTransform.forward);
						break;
				}
			}

			// Re-applies the scroll value so the camera position picks up the new _camShift.
			scrollValue = scrollValue;
		}

		Vector3 GetSlotShift(int shiftedSlotIdx)
		{
			// Turns a mech index into an offset from slot 0's anchors using the current
			// _startIndex; with _startIndex -1, mech 2 maps to slot 3, three steps along.
			return -((shiftedSlotIdx - _startIndex) * _slotStep);
		}

		public Vector3 GetSlotUIButtonsPoint(int shiftedSlotIdx)
		{
			return _zeroUIButtonsPos + GetSlotShift(shiftedSlotIdx);
		}

		public Vector3 GetSlotSpawnPoint(int shiftedSlotIdx)
		{
			return _zeroSpawnPointPos + GetSlotShift(shiftedSlotIdx);
		}

		public Vector3 GetSlotUITextPoint(int shiftedSlotIdx)
		{
			return _zeroUITextsPos + GetSlotShift(shiftedSlotIdx);
		}

		public void SetSlotSelected(int slotIdx)
		{
			_selectedSlotIdx = slotIdx;
			if(_selectionMarkTransform == null)
			{
				return;
			}

			_selectionMarkTransform.gameObject.SetActive(slotIdx >= 0);

			UpdateSelectionMarkPos();
		}

		public void SetMechSelected(string mechId)
		{
			// Uses the first matching mech; an unknown id leaves the selection unchanged.
			var info = _mechs.Find(m => m != null && m.Id == mechId);
			if(info != null)
			{
				SetSlotSelected(_mechs.IndexOf(info));
			}
		}

		public void SelectMechAndSnap(string mechId)
		{
			// An unknown id gives -1, which hides the mark and clamps the scroll to 0.
			// _snapTargetValue receives slot itself, because a chained assignment yields the
			// assigned value and does not re-read the clamped property.
			int slot = _mechs.FindIndex(m => m != null && m.Id == mechId);
			SetSlotSelected(slot);
			_snapTargetValue = scrollValue = slot;
		}

		public int GetSelectedSlotIndex(Vector2 screenPoint)
		{
			if(listCamera == null)
			{
				return -1;
			}

			Ray mouseRay = listCamera.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, 0));
			// Slots are tested in order and the first one whose collider the ray hits wins; its
			// slot index plus _startIndex is the mech index returned.
			for (int i = 0; i < slots.Length; i++)
			{
				if(slots[i].IsSelected(mouseRay))
				{
					return _startIndex + i;
				}
			}

			return -1;
		}

		public MechFullInfo GetMechInfo(int slotIndex)
		{
			if(slotIndex >=0 && slotIndex < _mechs.Count)
			{
				return _mechs[slotIndex];
			}
			return null;
		}

		public void StartAutoSnap()
		{
			// The scroll value is never negative after clamping, so truncating value + 0.5 rounds
			// to the nearest index: 2.6 gives 3 and 2.4 gives 2.
			float targetValue = (int)(scrollValue + 0.5f);
			StartSnaping(targetValue);
		}

		public void StopSnap()
		{
			StopSnaping();
		}

		#region Snap
		void StartSnaping(float targetScrollValue)
		{
			// A running snap is retargeted rather than restarted, so repeated calls keep a single
			// coroutine; onStartSnapping fires only when the clamped target differs from the
			// current value.
			targetScrollValue = Mathf.Clamp(targetScrollValue, _leftScrollValueConstrain, _rightScrollValueConstrain);
			if(targetScrollValue != scrollValue)
			{
				if (this.onStartSnapping != null)
				{
					onStartSnapping(this);
				}
			}

			_snapTargetValue = targetScrollValue;
			
			if(_snapCoroutine == null)
			{
				_snapCoroutine = Game.Core.ApplicationContext.CoroutineRunner.Start(SnapCoroutine());
			}
		}

		Coroutine _snapCoroutine = null;
		float _snapTargetValue = 0f;

		public void MakeSlotVisible(int slotIdx, bool instant)
		{
			float goodValue = slotIdx;
			// Stopping first keeps a running snap from pulling the scroll back after the instant
			// jump.
			if(instant)
			{
				StopSnap();
			}

			switch(cameraAlign)
			{
				case CameraAlign.Left:
					
					float targetScrollValue = -1f;
					// Left alignment scrolls only when the slot lies outside the view. Past the
					// right edge, slot 5 with a view of 3.5 at scroll 0 gives ceil(1.5) + 1 = 3.
					// At or before the first position, it scrolls to one slot before it, never
					// below 0, so slot 2 at scroll 4 gives 1. Otherwise the target stays -1 and
					// nothing moves.
					if(goodValue >= scrollValue + _viewSize - 1f)
					{
						targetScrollValue = (int)Mathf.Ceil(goodValue - _viewSize) + 1;
					}
					else if(goodValue <= scrollValue)
					{
						targetScrollValue = Mathf.Max((int)Mathf.Floor(goodValue) - 1, 0);
					}

					if(targetScrollValue >= 0)
					{
						if(instant)
						{
							scrollValue = targetScrollValue;
						}
						else
						{
							StartSnaping(targetScrollValue);
						}
					}

					break;
				case CameraAlign.Center:

					// Centered alignment always brings the slot to the middle.
					if(instant)
					{
						scrollValue = goodValue;
					}
					else
					{
						StartSnaping((int)goodValue);
					}
					break;
			}
			
		}

		void StopSnaping()
		{
			if(_snapCoroutine != null)
			{
				Game.Core.ApplicationContext.CoroutineRunner.Stop(_snapCoroutine);
			}

			_snapCoroutine = null;
		}

		IEnumerator SnapCoroutine()
		{
			// Waits for the end of the frame, then every period moves 20% of the remaining
			// distance, kept between 0.01 and 0.2 per step: a gap of 3 steps 0.2, 0.8 steps 0.16
			// and 0.03 steps 0.01. The target is read on every step, so StartSnaping can retarget
			// mid-run.
			YieldInstruction period = new WaitForSeconds(scrollPerioud);
			yield return new WaitForEndOfFrame();
			while(true)
			{
				float sign = Mathf.Sign(_snapTargetValue - scrollValue);
				float step = Mathf.Clamp(Mathf.Abs(_snapTargetValue - scrollValue) * 0.2f, 0.01f, 0.2f) * sign;

				if(Mathf.Abs(scrollValue - _snapTargetValue) <= scrollStopEpsilon)
				{
					SetSnapped(_snapTargetValue);
					yield break;
				}

				scrollValue += step;
				yield return period;
			}
		}

		private void SetSnapped(float toValue)
		{
			// Cleared before the event fires, so an onSnapped handler that starts another snap
			// gets a fresh coroutine.
			_snapCoroutine = null;
			scrollValue = toValue;

			if (this.onSnapped != null)
			{
				onSnapped(this);
			}
		}

		public int snappedIndex
		{
			get
			{
				// Integer part of the scroll, the mech index that PutMechsToSlots offsets by
				// slotsOffset.
				return (int)_scrollValue;
			}
		}
		#endregion Snap

		void UpdateShade()
		{
			float frac = _scrollValue - (int)_scrollValue;
			for (int i = 0; i < slots.Length; i++)
			{
				// Ghost shade is the distance of slot i from slotsOffset plus the scroll fraction:
				// with offset 1 and fraction 0, slot 1 gets 0 and slots 0 and 2 get 1. Without
				// ghosting, every slot gets 0.
				float shade = setNeightborsGhost ? Mathf.Abs(frac + slotsOffset - i) : 0;
				slots[i].mechShadingValue = shade;
			}
		}

		void UpdateSelectionMarkPos()
		{
			if(_selectionMarkTransform != null && _selectedSlotIdx >= 0)
			{
				// Recomputed on each scroll change because a mech's slot position depends on
				// _startIndex.
				_selectionMarkTransform.position = GetSlotSpawnPoint(_selectedSlotIdx);
			}
		}

		/// <summary>
		/// Clear this instance.
		/// </summary>
		public void Clear()
		{
			// Empties all slots through the mechs setter.
			mechs = null;
		}
    }
}
