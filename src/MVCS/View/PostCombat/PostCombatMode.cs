namespace MVCS.View.PostCombat
{
	/// <summary>
	/// Tab of the post-combat screen; the values are the tab indices.
	/// </summary>
	public enum PostCombatMode
	{
		Team,
		Player,
		Rewards,
		PlayersList
	}
}
