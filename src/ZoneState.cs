/// <summary>
/// The states a capture zone can be in, from neutral through capture and steal to disabled.
/// </summary>
public enum ZoneState {
	Neutral,
	Captured,
	DuringCapture,
	DuringSteal,
	Stolen,
	Disabled,
	Next
}
