/// <summary>
/// A bot-driven mech: its identity for the match and the switch that starts its behaviour.
/// </summary>
public interface IBot
{
	string name { get; }

	string mechId { get; }

	string playerId { get; }

	bool isBotActive { get; }

	void Activate();
}
