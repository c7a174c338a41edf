/*
 * Spins a loading indicator in discrete 60-degree steps while enabled. OnEnable starts a coroutine
 * that waits _delayTime seconds between steps and sets an absolute z rotation. OnDisable stops it
 * and resets the rotation, so the next enable starts upright.
 */
using System.Collections;
using UnityEngine;

public class LoadingRotation : MonoBehaviour
{
	[SerializeField] private float _delayTime = 0.5f;
	[SerializeField] private bool _clockwise = true;

	private Coroutine _rotationCoroutine;

	private void OnEnable()
	{
		_rotationCoroutine = StartCoroutine(PauseBetweenSteps(_delayTime));
	}

	private void OnDisable()
	{
		if (_rotationCoroutine != null)
		{
			StopCoroutine(_rotationCoroutine);
			_rotationCoroutine = null;
		}
		transform.rotation = Quaternion.Euler(0f, 0f, 0f);
	}

	private IEnumerator PauseBetweenSteps(float dTime)
	{
		var currentRotationAngle = 0;
		while (true)
		{
			yield return new WaitForSeconds(dTime);

			// Clockwise is a negative z angle as seen by a camera looking along +z.
			currentRotationAngle += _clockwise
				? -60
				: 60;

			// After six steps the angle reaches ±360 and wraps to 0; clockwise, that runs -60,
			// -120, …, -300, then 0.
			if (Mathf.Abs(currentRotationAngle) == 360)
			{
				currentRotationAngle = 0;
			}

			transform.rotation = Quaternion.Euler(0f, 0f, currentRotationAngle);
		}
	}
}
