namespace Solvovel.MVCS.Example
{
	/// <summary>
	/// Binding ids of the example scene's UI parts.
	/// </summary>
	public static class MvcsExampleUIParts
	{
		public const string UiRoot = "UiRoot";

		public const string Dialog = "Dialog";
	}
}
