/// <summary>
/// How a room is entered: create, join a given one, join a random one, or join or create on demand.
/// </summary>
internal enum JoinType
{
	CreateGame,
	JoinGame,
	JoinRandomGame,
	JoinOrCreateOnDemand
}
