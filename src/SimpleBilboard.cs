/*
 * Each frame, copies the main camera's rotation onto this object so it faces the view; frames
 * without a main camera leave it unchanged.
 */
using UnityEngine;

/// <summary>
///  Simple Billboarding
/// </summary>
public class SimpleBilboard : MonoBehaviour {
	
	//--------------------------------------
	// Private
	//--------------------------------------

	private Transform _transform;

	//--------------------------------------
	// MONO
	//--------------------------------------

	private void Start()
	{
		_transform = transform;
	}

	private void Update()
	{
		if( Camera.main != null )
		{
			_transform.rotation = Camera.main.transform.rotation;
		}
	}
};
