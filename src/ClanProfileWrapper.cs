/*
 * Builds a clan profile from either a plain clan or a clan with its participant list, adding an
 * optional flag about recommended clans.
 */
using BattleMechs.Client.Api.V1.Clans;

public class ClanProfileWrapper : Clan
{
    public bool? HideAtRecomenndedClans { get; set; }

    /// <summary>
    /// A plain clan carries no hide flag, so HideAtRecomenndedClans stays null on this path.
    /// </summary>
    public ClanProfileWrapper(Clan baseClanInstance)
    {
        Abbreviation = baseClanInstance.Abbreviation;
        Id = baseClanInstance.Id;
        Name = baseClanInstance.Name;
        Score = baseClanInstance.Score;
        Slogan = baseClanInstance.Slogan;
        ParticipantsCount = baseClanInstance.ParticipantsCount;
        Owner = baseClanInstance.Owner;
        Place = baseClanInstance.Place;
        Capacity = baseClanInstance.Capacity;
        ActivityScores = baseClanInstance.ActivityScores;
        CandidateMinimalRating = baseClanInstance.CandidateMinimalRating;
        CountryFlag = baseClanInstance.CountryFlag;
    }

    public ClanProfileWrapper(ClanWithParticipants clanWithParticipants)
    {
        Abbreviation = clanWithParticipants.Abbreviation;
        Id = clanWithParticipants.Id;
        Name = clanWithParticipants.Name;
        Score = clanWithParticipants.Score;
        Slogan = clanWithParticipants.Slogan;
        // The participant count and owner are derived from the participant list rather than
        // copied.
        ParticipantsCount = clanWithParticipants.Participants.Count;
        // Expects a participant whose RoleId is exactly "clan.owner"; that participant's Player
        // becomes Owner.
        Owner = clanWithParticipants.Participants.Find(x => x.RoleId == "clan.owner").Player;
        Place = (long)clanWithParticipants.Place;
        Capacity = clanWithParticipants.Capacity;
        ActivityScores = clanWithParticipants.ActivityScores;
        CandidateMinimalRating = clanWithParticipants.CandidateMinimalRating;
        CountryFlag = clanWithParticipants.CountryFlag;
        HideAtRecomenndedClans = clanWithParticipants.HideAtRecomenndedClans;
    }
}
