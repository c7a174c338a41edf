namespace BattleMechs.Client.Message
{
    /// <summary>
    /// Squad error codes, read as response errors: those the response errors name keep their
    /// values, the others follow after the response errors.
    /// </summary>
    public enum GeneralSquadErrorCodes
    {
        SquadNotFound = ResponseError.SquadDoesNotExist,
        BadRequest = ResponseError.BAD_REQUEST,
        NotSquadMember = 1000,
        Unavailable,
        InBattle,
        NotEnoughMembers,
        DuplicateAccount
    }
}
