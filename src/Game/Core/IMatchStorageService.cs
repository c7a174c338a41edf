/*
 * Keeps the last match info: set it, read it back through LastMatchInfo, or clear it.
 */
using Game.Logger;

namespace Game.Core
{
	public interface IMatchStorageService
	{
		IMatchInfo LastMatchInfo { get; }
		void SetLastMatchInfo(IMatchInfo matchInfo);
		void Clear();
	}
}
