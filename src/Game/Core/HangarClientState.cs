namespace Game.Core
{
	public enum HangarClientState
	{
		CREATED,
		CONNECTING,
		READY
	}
}
