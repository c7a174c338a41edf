using UnityEngine;

namespace Game.Common
{
    public static class PlatformHelper
    {
        public static Platform CurrentPlatform
        {
#if UNITY_ANDROID
            get { return Platform.GooglePlay; }
#elif UNITY_IPHONE
            get { return Platform.AppStore; }
#elif UNITY_WEBGL
            get { return Platform.Gameroom; }
#elif UNITY_STANDALONE_WIN
            get { return Platform.Steam; }
#else
            get { return Platform.Unknown; }
#endif
        }

        public enum Platform { Unknown, GooglePlay, AppStore, Amazon, Gameroom, Steam }
    }
}
