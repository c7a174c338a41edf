namespace MVCS.Services
{
	/// <summary>
	/// State of the hangar server connection.
	/// </summary>
	public interface IHangarClientService
	{
		bool IsConnected { get; }
	}
}
