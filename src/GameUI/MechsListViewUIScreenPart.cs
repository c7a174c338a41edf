using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameUI
{
	public class MechsListViewUIScreenPart : BaseUIScreenPart
	{
		public Garage3DMechListSettings settings;
		public DragControlEventsPanel touchInput;
		public GameObject leftArrowGO;
		public GameObject rightArrowGO;
		public float drag3DSpeed = 3f;
		protected Garage3DMechList _mechsList3D;
		protected List<MechFullInfo> _mechs;
		protected MechFullInfo _selectedMech;
		protected int _selectedMechIndex;
		private int _clickedSlot = -1;
		private bool _dragged;
		private Coroutine _repeatedClickWaiting;

		public virtual void AttachMechList(Garage3DMechList list)
		{
			_mechsList3D = list;
			_mechsList3D.ApplySettings(settings);
			_mechsList3D.scrollValue = 0f;
			_mechsList3D.onScrollValueChanged += On3DListScrollValueChanged;
			_mechsList3D.onSnapped += On3DListSnapped;
			_mechsList3D.onStartSnapping += On3DListStartSnapping;
		}

		public virtual void DetachMechList()
		{
			if (_mechsList3D != null)
			{
				_mechsList3D.onScrollValueChanged -= On3DListScrollValueChanged;
				_mechsList3D.onSnapped -= On3DListSnapped;
				_mechsList3D.onStartSnapping -= On3DListStartSnapping;
				_mechsList3D = null;
			}
		}

		protected virtual void SubscribeToComponets()
		{
			if (touchInput != null)
			{
				touchInput.onPointerDown += OnPointerDown;
				touchInput.onPointerUp += OnPointerUp;
				touchInput.onDrag += OnDrag;
				touchInput.onSwipe += OnSwipe;
				touchInput.onClick += OnClick;
				touchInput.onStartDragging += OnStartDragging;
				touchInput.onFinishDragging += OnFinishDragging;
			}
		}

		protected virtual void UnsubscribeFromComponets()
		{
			if (touchInput != null)
			{
				touchInput.onPointerDown -= OnPointerDown;
				touchInput.onPointerUp -= OnPointerUp;
				touchInput.onDrag -= OnDrag;
				touchInput.onSwipe -= OnSwipe;
				touchInput.onClick -= OnClick;
				touchInput.onStartDragging -= OnStartDragging;
				touchInput.onFinishDragging -= OnFinishDragging;
			}
		}

		protected override void OnShowActions()
		{
			SubscribeToComponets();
			base.OnShowActions();
			Update3DMechsList();
		}

		protected override void OnHideActions()
		{
			UnsubscribeFromComponets();
			if (_mechsList3D != null)
			{
				_mechsList3D.Clear();
			}
			base.OnHideActions();
		}

		protected void OnDisable()
		{
			CancelRepeatedClickWaiting();
		}

		protected virtual void Update3DMechsList()
		{
			UpdateMechsList();
			if (_selectedMech == null)
			{
				_selectedMech = Game.Core.MenuContext.CoreGameUI.GarageSelectedMech;
			}
			if (_mechsList3D != null)
			{
				_mechsList3D.mechs = _mechs;
				if (_selectedMech != null && !string.IsNullOrEmpty(_selectedMech.Id))
				{
					_mechsList3D.SetMechSelected(_selectedMech.Id);
				}
			}
			UpdateArrows();
		}

		protected virtual void UpdateMechsList()
		{
		}

		protected virtual void OnMechSelected()
		{
			UpdateArrows();
		}

		protected virtual void On3DListScrollValueChanged(Garage3DMechList list3D)
		{
		}

		protected virtual void On3DListSnapped(Garage3DMechList list3D)
		{
		}

		protected virtual void On3DListStartSnapping(Garage3DMechList list3D)
		{
		}

		protected virtual void OnPointerDown(Vector2 pointerPos)
		{
		}

		protected virtual void OnPointerUp(Vector2 pointerPos)
		{
		}

		protected virtual void OnDrag(Vector2 screenPercentOffset)
		{
			if (_mechsList3D != null)
			{
				_mechsList3D.scrollValue -= screenPercentOffset.x * drag3DSpeed;
			}
		}

		protected virtual void OnSwipe(Vector2 swipeDirection)
		{
			if (swipeDirection.x < 0f)
			{
				SwitchMech(1);
			}
			else
			{
				SwitchMech(-1);
			}
		}

		private void OnClick(Vector2 pointerPos)
		{
			if (_mechsList3D == null || _dragged)
			{
				return;
			}
			int selectedSlotIndex = _mechsList3D.GetSelectedSlotIndex(pointerPos);
			if (selectedSlotIndex != -1)
			{
				OnClick(selectedSlotIndex);
			}
		}

		protected virtual void OnClick(int slot)
		{
			if (UISoundsController.instance != null)
			{
				UISoundsController.instance.PlaySound(UISounds.Click);
			}
			if (slot != _clickedSlot)
			{
				LaunchRepeatedClickWaiting(slot);
			}
			else
			{
				CancelRepeatedClickWaiting();
				OnDoubleClick(slot);
			}
		}

		protected virtual void OnDoubleClick(int slot)
		{
			_mechsList3D.MakeSlotVisible(slot, false);
		}

		protected virtual void OnSingleClick(int slot)
		{
			_mechsList3D.MakeSlotVisible(slot, false);
		}

		protected virtual void OnStartDragging()
		{
			_dragged = true;
			if (_mechsList3D != null)
			{
				_mechsList3D.StopSnap();
			}
			CancelRepeatedClickWaiting();
		}

		protected virtual void OnFinishDragging()
		{
			_dragged = false;
			if (_mechsList3D != null)
			{
				_mechsList3D.StartAutoSnap();
			}
		}

		private void LaunchRepeatedClickWaiting(int slot)
		{
			if (_repeatedClickWaiting == null)
			{
				_clickedSlot = slot;
				_repeatedClickWaiting = Game.Core.ApplicationContext.CoroutineRunner.Start(RepeatedClickWaitingCoroutine());
			}
		}

		private void CancelRepeatedClickWaiting()
		{
			if (_repeatedClickWaiting != null)
			{
				Game.Core.ApplicationContext.CoroutineRunner.Stop(_repeatedClickWaiting);
				_repeatedClickWaiting = null;
				_clickedSlot = -1;
			}
		}

		private IEnumerator RepeatedClickWaitingCoroutine()
		{
			int slot = _clickedSlot;
			yield return new WaitForSeconds(UIUtils.DoubleClickTime);
			_repeatedClickWaiting = null;
			_clickedSlot = -1;
			OnSingleClick(slot);
		}

		protected void UpdateArrows()
		{
			if (leftArrowGO != null)
			{
				leftArrowGO.SetActive(_selectedMechIndex > 0);
			}
			if (rightArrowGO != null)
			{
				rightArrowGO.SetActive(_mechs != null && _selectedMechIndex < _mechs.Count - 1);
			}
		}

		protected void SwitchMech(int switchStep)
		{
			SwitchMech(switchStep, instant: false);
		}

		protected void SwitchMech(int switchStep, bool instant)
		{
			if (_mechsList3D != null)
			{
				int targetSlot = (int)(_mechsList3D.scrollValue + switchStep + 0.5f);
				if (instant)
				{
					_mechsList3D.scrollValue = targetSlot;
					SelectMech(_mechsList3D.snappedIndex);
				}
				else
				{
					_mechsList3D.MakeSlotVisible(targetSlot, false);
				}
			}
		}

		protected virtual void SelectMech(int index)
		{
			if (index < 0)
			{
				return;
			}
			MechFullInfo mechFullInfo = null;
			if (_mechs != null && index < _mechs.Count)
			{
				mechFullInfo = _mechs[index];
			}
			if (mechFullInfo != null)
			{
				_selectedMechIndex = index;
				_selectedMech = mechFullInfo;
				Game.Core.MenuContext.CoreGameUI.MechListSelectedMech = _selectedMech;
				if (_mechsList3D != null)
				{
					_mechsList3D.SetSlotSelected(_selectedMechIndex);
				}
				OnMechSelected();
			}
		}

		protected void MakeSelectedMechVisible(bool instant)
		{
			if (_mechsList3D != null)
			{
				int slot = Mathf.Max(0, _selectedMechIndex);
				_mechsList3D.MakeSlotVisible(slot, instant);
			}
		}

		protected virtual void RefreshMechsInfo()
		{
			MechsInstancesCache.instance.DestroyAllCache(true);
			UpdateMechsList();
			_mechsList3D.mechs = _mechs;
		}
	}
}
