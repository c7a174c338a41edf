/// <summary>
/// Lobby kinds as bytes, view synchronization modes, and room matchmaking modes as bytes.
/// </summary>
public enum LobbyType : byte
{
    Default = 0,
    SqlLobby = 2
}

public enum ViewSynchronization { Off, ReliableDeltaCompressed, Unreliable, UnreliableOnChange }

public enum MatchmakingMode : byte
{
    FillRoom,
    SerialMatching,
    RandomMatching
}
