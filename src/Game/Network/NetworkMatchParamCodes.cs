/*
 * Byte parameter codes for network match data; PlayerGameInfo is 1.
 */
namespace Game.Network
{
	public static class NetworkMatchParamCodes
	{
		public const byte PlayerGameInfo = 1;
	}
}
