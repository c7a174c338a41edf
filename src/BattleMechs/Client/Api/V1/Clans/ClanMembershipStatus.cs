/*
 * Membership states with no explicit values, so Pending is 0 and REJECTED is 7.
 */
namespace BattleMechs.Client.Api.V1.Clans
{
	public enum ClanMembershipStatus
	{
		Pending,
		Requested,
		JOINED,
		Canceled,
		Declined,
		Reject,
		Rejected,
		REJECTED,
	}
}
