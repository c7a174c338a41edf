/*
 * Fills the attached TextMesh once, at start, from the PlayerPrefs key PlayerName, or shows a
 * placeholder if that key was never saved.
 */
using UnityEngine;

/// <summary>
///  Updates 3d sign with name saved in settings
/// </summary>
[RequireComponent( typeof( TextMesh ) )]
public class SimplePlayersNameProvider : MonoBehaviour {
	
	//----------------------------
	// Private
	//----------------------------

	private TextMesh _nametextMesh;

	//----------------------------
	// MONO
	//----------------------------

	private void Start()
	{
		_nametextMesh = GetComponent<TextMesh>();
		// This is the only call, so a name saved later shows only after the component starts
		// again.
		UpdateName();
	}
	
	//---------------------------------
	// Methods
	//---------------------------------

	private void UpdateName()
	{
		if( _nametextMesh == null )
		{
			return;
		}

		if( PlayerPrefs.HasKey( "PlayerName" ) )
		{
			_nametextMesh.text = PlayerPrefs.GetString( "PlayerName" );
		}
		else
		{
			_nametextMesh.text = "<Undefined>";
		}
	}
};
