/*
 * Starts Google Play Games when the service begins by activating the platform with a default
 * client configuration; End does nothing.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;

namespace Game.Core
{
    public class GooglePlayGamesController : Service
    {
        public override void Begin()
        {
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();
        }

        public override void End()
        {

        }
    }
}
