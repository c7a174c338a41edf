using System;

namespace MVCS.View.Upgrade
{
	/// <summary>
	/// Handle of an opened upgrade popup.
	/// </summary>
	public interface IUpgradePopupDescriptor
	{
		event Action Closed;

		void Close();
	}
}
