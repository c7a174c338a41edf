/*
 * String values sent as the exit_reason parameter of the monopoly exit analytics event.
 */
namespace MVCS.View.Gacha.Lottery.Analitycs
{
	public static class MonopolyExitReason
	{
		public static readonly string HANGAR = "hangar";
		public static readonly string BANK = "gold_shop";
		public static readonly string DISCONNECT = "disconnect";
		public static readonly string CLOSE_GAME = "close_game";
	}
}
