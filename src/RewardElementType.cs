/// <summary>
/// Kinds of reward element, each named by a short code.
/// </summary>
public enum RewardElementType
{
	SC,
	HC,
	WP,
	VIP,
	XP
}
