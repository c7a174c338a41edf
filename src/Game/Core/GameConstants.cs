/*
 * Shared string constants used as keys for screen parameters, HUD settings, match custom
 * parameters and buff choices, plus a few default names and mode values.
 */
namespace Game.Core
{
	internal static class GameConstants
	{
		public const string ProfileScreenPlayerIdKey = "player_id";
		public const string ProfileScreenPlayerStoreKey = "player_store";
		/// <summary>
		/// Holds the same text as ProfileScreenPlayerIdKey, so a lookup by string value matches
		/// either constant.
		/// </summary>
		public const string BankClanmateScreenPlayerIdKey = "player_id";
		public const string BankClanmateScreenPlayerNameKey = "player_name";
		public const string BankClanmateScreenSourceKey = "clanmate_purchase_source";
		public const string BankClanmateScreenBattleIdKey = "clanmate_purchase_battle_id";
		public const string FirstSceneName = "Menu";
		public const string LotteryStyleIdDefault = "DEFAULT";
		public const string HudSettingsLockOnTargetKey = "lockOnTarget";
		/// <summary>
		/// These two are the possible FFA actor naming mode values, not keys.
		/// </summary>
		public const string FfaActorsNickNameMode = "NickName";
		public const string FfaActorsEnemyNumberMode = "EnemyNumber";
		public const string MatchCustomParamsFfaNamingModeKey = "ffaNamingModeKey";
		public const string ChoosenBuffId = "ChoosenBuffId";
		public const string ConflictedBuffIds = "ConflictedBuffIds";
	}
}
