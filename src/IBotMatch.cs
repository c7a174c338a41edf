/// <summary>
/// A match that takes bots into the player's team or the enemy team.
/// </summary>
public interface IBotMatch
{
	bool AddBotToPlayerTeam(IBot bot);

	bool AddBotToEnemyTeam(IBot bot);
}
