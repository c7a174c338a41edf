/// <summary>
/// Whether a squad entry is an invite sent to a player or a request to join.
/// </summary>
public enum InviteRequestType
{
    Invite,
    Request
}
