namespace MVCS.Model
{
	/// <summary>
	/// Tab of the buff shop; the names other than Active match the buffs' Type.
	/// </summary>
	public enum BuffShopMode
	{
		Active,
		Battle,
		Defence,
		Farm
	}
}
