// Stand-in for the Unity engine (UnityEngine, UnityEngine.SocialPlatforms and its Impl and GameCenter
// namespaces): Social and the platform it reports. No platform signs anyone in: the local user is never
// authenticated, Authenticate and every request report failure, and the user has no friends.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform _active;

        public static ISocialPlatform Active
        {
            // Always starts as Local, whatever the build target, in this stub; Unity picks the
            // target's own platform, such as GameCenterPlatform on Apple targets.
            get { return _active ?? (_active = new UnityEngine.SocialPlatforms.Local()); }
            set { _active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportProgress(string achievementID, double progress, Action<bool> callback);

        void ShowAchievementsUI();
    }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);

        void LoadFriends(Action<bool> callback);

        IUserProfile[] friends { get; }

        bool authenticated { get; }
    }

    // The engine's default platform where no other is active.
    public class Local : ISocialPlatform
    {
        readonly Impl.LocalUser _localUser = new Impl.LocalUser();

        public ILocalUser localUser { get { return _localUser; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }

        public void ShowAchievementsUI()
        {
        }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class UserProfile : IUserProfile
    {
        public string userName { get { return "Uninitialized"; } }
        public string id { get { return "0"; } }
    }

    public class LocalUser : UserProfile, ILocalUser
    {
        /// <summary>
        /// Unity's Local platform signs in a placeholder user here and reports success; this stub
        /// leaves authenticated false.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }

        public void LoadFriends(Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }

        public IUserProfile[] friends { get { return new IUserProfile[0]; } }

        public bool authenticated { get { return false; } }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform : Local
    {
    }
}
