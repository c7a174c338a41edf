using BattleMechs.Client.Api.V1.Clans;

/// <summary>
/// A clan seen by a player who might join it: the clan's data together with the candidate's own
/// profile, so the join rules (free slots, minimal rating) can be judged.
/// </summary>
public class ClanCandidateWrapper : ClanProfileWrapper
{
    public BattleMechs.Client.Api.V1.Players.Player Candidate { get; private set; }

    public ClanCandidateWrapper(Clan clan, BattleMechs.Client.Api.V1.Players.Player candidate) : base(clan)
    {
        Candidate = candidate;
    }
}
