namespace MVCS.View.Upgrade
{
	/// <summary>
	/// How a trait row of the upgrade popup changes.
	/// </summary>
	public enum TraitCommand
	{
		Init,
		Set,
		Advance,
		Progress,
		ForceMax
	}
}
