/*
 * Runs a 3D die through a spin phase and then a settle phase, as a small state machine stepped
 * from Update. StartAnimation enters Spin. SpinningUpdate tumbles the die on three axes and hops
 * it along curves. Once SetSelectedDiceAndRelease has stored the result edge and the minimum spin
 * time has passed, FinishAnimation works out the target rotation and switches to ShowEdge.
 * ShowEdgeUpdate eases rotation and height to that target, then goes Idle and dispatches
 * OnAnimationDone. ForceFinish is a coroutine that waits for the release and then for Idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZENRIVAN.Logs;
using System;
using GameUI;
using strange.extensions.signal.impl;

namespace MVCS.View.Gacha.Lottery.Widgets
{
	[RequireComponent(typeof(ItemsRendererToTexture))]
	public class DiceController : MonoBehaviour
	{
		[SerializeField]
		private Transform _rotataionTransform;

		[SerializeField]
		private Transform _hopTransform;

		[SerializeField]
		private Transform _shadowTransform;

		[SerializeField]
		private Vector3[] _angleByEdge;

		[SerializeField]
		private DiceAnimationProperties _animationProperties;

		private DiceAnimationState _animationState = DiceAnimationState.Idle;

		public readonly Signal OnAnimationDone = new Signal();

		private readonly System.Random _random = new System.Random();
		private float _animationTime = 0;

		private int _selectedEdge;

		private bool _isReleased = false;
		private Vector3 _destRotation;

		/// <summary>
		/// Clears the release flag, the edge and the timer, so a result left over from a previous
		/// roll cannot end this spin early.
		/// </summary>
		public void StartAnimation()
		{
			_isReleased = false;
			_selectedEdge = 0;	
			_animationTime = 0;
			_animationState = DiceAnimationState.Spin;
		}

		public void FinishAnimation()
		{
			// A second call during the settle does nothing, so the target is not picked again with
			// a new random turn.
			if (_animationState == DiceAnimationState.ShowEdge)
			{
				return;
			}

			// Edges are 1-based: edge 1 reads entry 0. A value from 1 to the array length must be
			// stored before this runs.
			_destRotation = _angleByEdge[_selectedEdge - 1];
			// Next(0, 4) gives 0 to 3, so the die also gets an extra turn of 0, 90, 180 or 270
			// degrees about the x axis, combined with the edge rotation.
			Quaternion randomRotation = Quaternion.AngleAxis(_random.Next(0, 4) * 90f, Vector3.right);
			Quaternion destAngle = randomRotation * Quaternion.Euler(_destRotation);
			// Stored as Euler angles and turned back into a quaternion each frame in
			// ShowEdgeUpdate.
			_destRotation = destAngle.eulerAngles;
			_animationTime = 0;
			_animationState = DiceAnimationState.ShowEdge;
		}

		/// <summary>
		/// Only records the result. The switch to ShowEdge happens in SpinningUpdate once the
		/// minimum spin time is over.
		/// </summary>
		public void SetSelectedDiceAndRelease(int selectedDiceEdge)
		{
			this._selectedEdge = selectedDiceEdge;
			_isReleased = true;
		}

		private void Update()
		{
			switch(_animationState)
			{
				case DiceAnimationState.Spin:
				SpinningUpdate();
				break;
				case DiceAnimationState.ShowEdge:
				ShowEdgeUpdate();
				break;
				default:
				return;
			}

			// Time advances after the phase update, so the first frame of each phase sees time 0
			// (both StartAnimation and FinishAnimation reset it).
			_animationTime += Time.deltaTime;

			// The shadow widens with world hop height and is flattened on y. For example, height 2
			// with multiplier 0.5 gives scale 2 on x and z.
			float shadowScale = 1 + _hopTransform.position.y * _animationProperties.ShadowScaleMultiplier;
			_shadowTransform.localScale = new Vector3(shadowScale, 0, shadowScale);	
		}

		private void ShowEdgeUpdate()
		{
			// Lerp starts from the current rotation each frame, so the easing compounds. At
			// fraction 1, after ShowEdgeTime seconds, the die lands exactly on the target.
			var destTimeRate = Mathf.Min(_animationTime / _animationProperties.ShowEdgeTime, 1);
			_rotataionTransform.rotation = Quaternion.Lerp(_rotataionTransform.rotation, 
			Quaternion.Euler(_destRotation), destTimeRate);
			_hopTransform.position = Vector3.Lerp(_hopTransform.position, Vector3.zero, destTimeRate);

			if (destTimeRate >= 1)
			{
				_animationState = DiceAnimationState.Idle;
				OnAnimationDone.Dispatch();
			}
		}

		private void SpinningUpdate()
		{
			// Fraction of the minimum spin time, clamped to 1. For example, 0.6 s of a 1.2 s
			// minimum gives 0.5, which is used to sample the speed and hop curves.
			var timeRate = Mathf.Min(_animationTime / _animationProperties.MinSpinTime, 1);
			var speed = _animationProperties.SpeadMultiplier * _animationProperties.SpinSpeed.Evaluate(timeRate);
			var hopHeight = _animationProperties.HopHeight.Evaluate(timeRate);

			_hopTransform.position = new Vector3(0, hopHeight * _animationProperties.HopMultiplier, 0);
			// Rotates by speed degrees per frame about each of the three axes. The amount is not
			// scaled by deltaTime.
			_rotataionTransform.Rotate(Vector3.up, speed);
			_rotataionTransform.Rotate(Vector3.forward, speed);
			_rotataionTransform.Rotate(Vector3.right, speed);

			// Both conditions are needed. Without a release the die keeps spinning at the curves'
			// end values.
			if (_isReleased && timeRate >= 1)
			{
				FinishAnimation();
			}
		}

		private enum DiceAnimationState
		{
			Spin,
			ShowEdge,
			Idle
		}

		/// <summary>
		/// Returns at once when Idle. Otherwise it yields until a result has been released, starts
		/// the settle, and yields until the die is Idle again.
		/// </summary>
		public IEnumerator ForceFinish()
		{
			if (_animationState != DiceAnimationState.Idle)
			{
				while (!_isReleased)
				{
					yield return null;
				}
				FinishAnimation();
				while(_animationState != DiceAnimationState.Idle)
				{
					yield return null;
				}
			}
		}
	}
}
