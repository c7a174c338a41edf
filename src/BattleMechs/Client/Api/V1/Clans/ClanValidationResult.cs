/*
 * Outcome of checking one clan text field; OK is 0, the value an unset result takes.
 */
namespace BattleMechs.Client.Api.V1.Clans
{
	public enum ClanValidationResult
	{
		OK,
		Valid,
		NonUnique,
		Forbidden,
		OFFENSIVE,
	}
}
