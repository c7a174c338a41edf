namespace MVCS.Services.Happenings.Containers
{
	/// <summary>
	/// A happening whose containers are paid in a currency of its own.
	/// </summary>
	public interface IApplyCurrency
	{
		bool IsSatisfiableCurrency(Price.CurrencyType currency);
	}
}
