namespace Game.LOD
{
	/// <summary>
	/// Класс запроса для обновления настроек качества
	/// </summary>
	public class QualitySettingsUpdateRequest
	{
		public string Md5Hash { get; private set; }

		/// <summary>
		/// The hash of the client's active quality data, sent with the update request.
		/// </summary>
		public QualitySettingsUpdateRequest(string md5Hash)
		{
			Md5Hash = md5Hash;
		}
	}
}
