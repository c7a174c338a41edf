using UnityEngine;

namespace MVCS.View.Gacha.Lottery
{
	/// <summary>
	/// A cell of the monopoly board that the chip can stand on.
	/// </summary>
	public interface IMonopolyFieldItem
	{
		Transform Root { get; }

		void SetCurrentPosition(bool isCurrentPosition, bool isLast = false);
	}
}
