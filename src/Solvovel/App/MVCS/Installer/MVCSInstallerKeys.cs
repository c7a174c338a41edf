namespace Solvovel.App.MVCS.Installer
{
	/// <summary>
	/// Binding ids of the MVCS installer.
	/// </summary>
	public static class MVCSInstallerKeys
	{
		/// <summary>
		/// Id of the context (scene) container, as seen from the binders' subcontainers.
		/// </summary>
		public const string ContextContainer = "ContextContainer";
	}
}
