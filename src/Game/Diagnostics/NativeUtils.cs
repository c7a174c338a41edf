using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Game.Diagnostics
{
    public class NativeUtils
    {
        [DllImport("__Internal")]
        private static extern int UtilGetFreeMemory();

        [DllImport("__Internal")]
        private static extern int UtilGetUsedMemory();

        [DllImport("__Internal")]
        [return: MarshalAs(UnmanagedType.LPStr)]
        private static extern string UtilGetBuildId();

        [DllImport("__Internal")]
        private static extern string UtilGetLanguage();

        [DllImport("__Internal")]
        private static extern void UtilOpenSettings();

        [DllImport("__Internal")]
        private static extern bool UtilIsOSVersionGreaterOrEqual([MarshalAs(UnmanagedType.LPStr)]string version);

        [DllImport("__Internal")]
        private static extern void UtilRequestReview();

        public static bool IsNetworkReachable()
        {
            return CachedValuesContainer<bool>.GetCache(() => { return Application.internetReachability != NetworkReachability.NotReachable; }, 1f);
        }

        public static int GetFreeMemory()
        {
#if UNITY_IOS && ENABLE_IOS_FREE_MEMORY
            return UtilGetFreeMemory();
#else
            return -1;
#endif
        }

        public static int GetUsedMemory()
        {
#if UNITY_IOS
            return UtilGetUsedMemory();
#else
            return -1;
#endif
        }
        
        public static string GetBuildId()
        {
            return CachedValuesContainer<string>.GetCache(GetBuildIdNative);
        }
        
        private static string GetBuildIdNative()
        {
#if UNITY_IOS
            string buildIdFromConfig = UtilGetBuildId();
            string buildIdFromProject = Generated.ProjectConfig.project.BUILD_ID;
            if(string.IsNullOrEmpty(buildIdFromConfig))
                buildIdFromConfig = "null";
            if (!buildIdFromConfig.Equals("$(BUILD_ID)") && !buildIdFromProject.Equals(buildIdFromConfig))
            {
                string errorMessage = "BuildId from build config is different from Unity build settings. From Unity: " + buildIdFromProject + ", from config: " + buildIdFromConfig + ".";
                Debug.LogError(errorMessage);
            }
            return buildIdFromConfig;
#elif UNITY_ANDROID
            return CallStaticNativeUtil<string>("UtilGetBuildId");
#else
            return string.Empty;
#endif
        }

        public static string GetCurrentFreq()
        {
            return CallStaticNativeUtil<string>("UtilGetCurrentFreq");
        }

        public static string GetCurrentGPUMaliFreq()
        {
            return CallStaticNativeUtil<string>("UtilGetCurrentGPUMaliFreq");
        }

        public static string GetCurrentDrawn()
        {
            return CallStaticNativeUtil<string>("UtilGetCurrentDrawn");
        }

        public static string GetCurrentTemp()
        {
            return CallStaticNativeUtil<string>("UtilGetCurrentTemp");
        }

        public static bool GetSignature()
        {
            return CallStaticNativeUtil<bool>("UtilGetSignature");
        }

        public static class CachedValuesContainer<T>
        {
            private struct Data
            {
                public T cache;
                public float updateTime;
            }

            private static Dictionary<Func<T>, Data> _actions = new Dictionary<Func<T>, Data>();

            public static T GetCache(Func<T> f)
            {
                Data data;
                if (!_actions.TryGetValue(f, out data))
                {
                    data.cache = f.Invoke();
                    data.updateTime = Time.time;
                    _actions.Add(f, data);
                }
                return data.cache;
            }

            public static T GetCache(Func<T> f, float actualityTime)
            {
                Data data;
                if (!_actions.TryGetValue(f, out data))
                {
                    data.cache = f.Invoke();
                    data.updateTime = Time.time;
                    _actions.Add(f, data);
                }
                else if (actualityTime > 0f && Time.time - data.updateTime > actualityTime)
                {
                    data.cache = f.Invoke();
                    data.updateTime = Time.time;
                    _actions[f] = data;
                }
                return data.cache;
            }
        }

        private static T CallStaticNativeUtil<T>(string name)
        {
#if UNITY_ANDROID
            AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass pluginClass = new AndroidJavaClass("com.solvovel.wwr.NativeUtils");
            return pluginClass.CallStatic<T>(name, activity);
#else
            return default(T);
#endif
        }

        private static void CallStaticNativeUtil(string name)
        {
#if UNITY_ANDROID
            AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass pluginClass = new AndroidJavaClass("com.solvovel.wwr.NativeUtils");
            pluginClass.CallStatic(name, activity);
#endif
        }


        private static string _externalStoragePath = string.Empty;

        public static string GetExternalStoragePath()
        {
            return CachedValuesContainer<string>.GetCache(GetExternalStoragePathNative);
        }

        private static string GetExternalStoragePathNative()
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            if (string.IsNullOrEmpty(_externalStoragePath))
            {
                AndroidJavaClass environment = new AndroidJavaClass("android.os.Environment");
                using (AndroidJavaObject directory = environment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
                {
                    _externalStoragePath = directory.Call<string>("getCanonicalPath");
                }
            }
#endif
            return _externalStoragePath;
        }

        public static SystemLanguage GetApplicationSystemLanguage()
        {
            return CachedValuesContainer<SystemLanguage>.GetCache(GetApplicationSystemLanguageNative);
        }

        private static SystemLanguage GetApplicationSystemLanguageNative()
        {
            SystemLanguage systemLanguage = Application.systemLanguage;

#if UNITY_ANDROID && !UNITY_EDITOR
            if (systemLanguage.Equals(SystemLanguage.ChineseSimplified))
            {
                AndroidJavaClass localeClass = new AndroidJavaClass("java/util/Locale");
                AndroidJavaObject defaultLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault");
                AndroidJavaObject usLocale = localeClass.GetStatic<AndroidJavaObject>("US");
                string displayLanguage = defaultLocale.Call<string>("getDisplayLanguage", usLocale);

                try
                {
                    systemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), displayLanguage);
                }
                catch(Exception)
                { }
            }
#endif

            return systemLanguage;
        }

        public static void OpenSettings()
        {
#if UNITY_IOS
            UtilOpenSettings();
#elif UNITY_ANDROID
            CallStaticNativeUtil("UtilOpenSettings");
#endif
        }

        public static bool IsOSVersionGreaterOrEqual(string version)
        {
#if UNITY_IOS
            return UtilIsOSVersionGreaterOrEqual(version);
#else
            return true;
#endif
        }

        public static void RequestReview()
        {
#if UNITY_IOS
            UtilRequestReview();
#endif
        }
    }
}
