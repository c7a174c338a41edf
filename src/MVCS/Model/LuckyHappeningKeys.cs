namespace MVCS.Model
{
	/// <summary>
	/// Binding ids of the lottery values the lucky happening and its commands put in the context
	/// container.
	/// </summary>
	public static class LuckyHappeningKeys
	{
		/// <summary>
		/// The lottery container shown (GachaContainerSettings).
		/// </summary>
		public const string LuckyContainer = "LuckyContainer";

		/// <summary>
		/// Id of the lottery last viewed in the list (string).
		/// </summary>
		public const string SelectedGachaContainer = "SelectedGachaContainer";

		/// <summary>
		/// Id of the new lottery a start popup announces (string).
		/// </summary>
		public const string NewLottery = "NewLottery";
	}
}
