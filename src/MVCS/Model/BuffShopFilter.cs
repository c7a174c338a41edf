namespace MVCS.Model
{
	/// <summary>
	/// Duration filter of the buff shop. All shows every buff of the mode; the others are looked up
	/// as "{mode}_{filter}" duration ranges.
	/// </summary>
	public enum BuffShopFilter
	{
		All
	}
}
