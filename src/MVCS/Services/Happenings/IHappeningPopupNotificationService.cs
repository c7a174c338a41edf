namespace MVCS.Services.Happenings
{
	/// <summary>
	/// Shows the happenings' pending popups.
	/// </summary>
	public interface IHappeningPopupNotificationService
	{
		void TryShowPopups();
	}
}
