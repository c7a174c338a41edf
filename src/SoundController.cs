/*
 * Mutes or unmutes all audio through AudioListener, and reapplies the last chosen state at start
 * and on pause or focus changes.
 */
using UnityEngine;

/// <summary>
/// Sound muting and volume changing controller
/// </summary>
public class SoundController : MonoBehaviour {

	/// <summary>
	/// Static, so every SoundController shares one state, which survives scene loads.
	/// </summary>
	private static bool _enabled = true;

	//------------------------------
	// MONO
	//------------------------------

	private void Start( )
	{
		SetSoundState( _enabled );
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		SetSoundState(_enabled);
	}

	private void OnApplicationFocus(bool focusStatus)
	{
		SetSoundState(_enabled);
	}

	//------------------------------
	// Methods
	//------------------------------

	public static void SetSoundState( bool enabled )
	{
		// Already in this state
		if( AudioListener.pause == !enabled )
		{
			return;
		}
		
		// The state is stored only when it differs from the current pause flag.
		_enabled = enabled;

		// Volume is zeroed as well as paused, so muting covers both.
		AudioListener.volume = _enabled ? 1 : 0;
		AudioListener.pause = !_enabled;
	}
}
