/// <summary>
/// Lowercase names, so ToString of a value yields the name exactly as written.
/// </summary>
public enum DiscardReason
{
    billbit_check_failed, client_wrong_params, unknown
}

/// <summary>
/// Byte keys 0 through 6 of an RPC parameter table; each must stay unique.
/// </summary>
internal struct RPCParametersCodes
{
	/// <summary>ViewID code required by Photon internally</summary>
	public const byte ViewIdKey = 0;
	/// <summary>PrefixLevel code required by Photon internally</summary>
	public const byte PrefixLevelKey = 1;
	/// <summary>ServerTimeStamp code required by Photon internally</summary>
	public const byte ServerTimeStampKey = 2;
	/// <summary>MethodName code required by Photon internally</summary>
	public const byte MethodNameKey = 3;
	/// <summary>Parameters code required by Photon internally</summary>
	public const byte ParametersKey = 4;
	/// <summary>MethodShortcut code required by Photon internally</summary>
	public const byte MethodShortcutKey = 5;
	/// <summary> Version code required by Photon internally(for Hybrid applications only) </summary>
	public const byte VersionKey = 6;
}
