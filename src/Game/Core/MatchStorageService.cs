/*
 * Holds the info of the most recent match; Clear drops it and also clears MatchLogger.
 */
using Game.Logger;

namespace Game.Core
{
    public class MatchStorageService : Service, IMatchStorageService
    {
        public IMatchInfo LastMatchInfo { get; private set; }

        public void SetLastMatchInfo(IMatchInfo matchInfo)
        {
            LastMatchInfo = matchInfo;
        }

        public void Clear()
        {
            MatchLogger.Clear();
            LastMatchInfo = null;
        }
    }
}
