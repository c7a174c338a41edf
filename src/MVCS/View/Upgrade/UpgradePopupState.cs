namespace MVCS.View.Upgrade
{
	/// <summary>
	/// State of the upgrade popup.
	/// </summary>
	public enum UpgradePopupState
	{
		Undefined,
		Ready,
		InProgress,
		LevelUp,
		MaxedOut,
		LevelRestricted,
		EnhanceRequired
	}
}
