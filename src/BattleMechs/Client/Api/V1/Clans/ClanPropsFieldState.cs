/*
 * States of one editable clan field during validation; Unchanged is 0, the default value.
 */
namespace BattleMechs.Client.Api.V1.Clans
{
	public enum ClanPropsFieldState
	{
		Unchanged,
		Validation,
		Valid,
		Invalid,
	}
}
