/// <summary>
/// Outcomes of a rejoin attempt: success, failure, kicked, still in battle, or cancelled.
/// </summary>
public enum RejoinResult
{
	Success,
	Failed,
	Kicked,
	InBattle,
	Cancel
}
