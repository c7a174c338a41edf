namespace MVCS.Services.ScratchCards
{
	/// <summary>
	/// The scratch cards offer: whether to show it, and its links.
	/// </summary>
	public interface IScratchCardsService
	{
		bool ShowScratchCardsInfo { get; }

		void OpenScratchCardsLink();

		void OpenScratchCardsLinkDescription();
	}
}
