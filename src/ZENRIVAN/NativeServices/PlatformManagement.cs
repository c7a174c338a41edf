/*
 * Gives game code access to Android platform services through a native utility class: device and
 * session data, launch intent contents, toasts, ANR watchdog control and notification settings.
 * The static constructor reads one session JSON when the type loads and fills CurrentDevice and
 * CurrentSession. Native callbacks then keep the network and configuration fields current and
 * raise the public events. Calls that return a value go to native code synchronously on the
 * caller's thread, while fire-and-forget calls are queued on JniDispatcher.
 */
using System;
using System.Collections.Generic;
using ZENRIVAN.NativeServices.Internal;
using UnityEngine;

namespace ZENRIVAN.NativeServices
{
    public static partial class PlatformManagement
    {
        public static event Action<string> OnNetworkStateChanged;

        public static event Action<string> OnPlatformError;

        public static event Action<DeviceInfo> OnDeviceConfigurationChanged;

        /// <summary>
        /// These are single shared instances, changed in place by the static constructor and the
        /// internal event methods, so handlers and callers always see the same object.
        /// </summary>
        public static readonly DeviceInfo CurrentDevice = new DeviceInfo();

        public static readonly SessionInfo CurrentSession = new SessionInfo();

        private static readonly AndroidJavaClass UtilsJClass = new AndroidJavaClass("com.solvovel.nativeservices.Utils");

        internal static AndroidJavaClass UtilsClass => UtilsJClass;

        /// <summary>
        /// The getter always returns an empty string and the setter only logs; neither makes a
        /// native call.
        /// </summary>
        public static string AlternateIcon
        {
            get { return string.Empty; }
            set { Debug.Log("Change alternate icon to " + value); }
        }

        /// <summary>
        /// Runs on the thread that first touches the class, including the call to
        /// InternalInitialize, and reads the session JSON directly rather than through the
        /// dispatcher. Each missing key falls back to a fixed default, and a null reply is treated
        /// as an empty object, which gives all defaults.
        /// </summary>
        static PlatformManagement()
        {
            var jsonData = UtilsJClass.CallStatic<string>("getSessionInfo") ?? "{}";
            var json = Json.DeserializeAsObj(jsonData);

            CurrentDevice.DeviceName = json.ContainsKey("deviceName")
                ? json["deviceName"].ToString()
                : "Unknown";
            CurrentDevice.OsVersion = json.ContainsKey("osVersion")
                ? json["osVersion"].ToString()
                : "Unknown";
            CurrentDevice.NetworkOperator = json.ContainsKey("networkOperator")
                ? json["networkOperator"].ToString()
                : "Unknown";
            CurrentDevice.NetworkType = json.ContainsKey("networkType")
                ? json["networkType"].ToString()
                : "unknown";
            CurrentDevice.DisplayMetrics = new DisplayMetrics();
            if (json.ContainsKey("displayMetrics"))
            {
                var displayMetrics = json["displayMetrics"] as Dictionary<string, object>;
                if (displayMetrics != null)
                {
                    // Convert.ToInt32 accepts whatever numeric type the JSON parser produced; for
                    // example, a double of 1080.0 becomes 1080. A missing key leaves the value at
                    // 0.
                    CurrentDevice.DisplayMetrics.Width = displayMetrics.ContainsKey("width")
                        ? Convert.ToInt32(displayMetrics["width"])
                        : 0;
                    CurrentDevice.DisplayMetrics.Height = displayMetrics.ContainsKey("height")
                        ? Convert.ToInt32(displayMetrics["height"])
                        : 0;
                    CurrentDevice.DisplayMetrics.Density = displayMetrics.ContainsKey("density")
                        ? Convert.ToInt32(displayMetrics["density"])
                        : 0;
                }
            }

            // The casts expect JSON booleans. A present key holding any other value type makes the
            // cast throw, which fails initialization of the type.
            CurrentDevice.SupportsAlternateIcons = json.ContainsKey("supportsAlternateIcons")
                                                   && (bool)json["supportsAlternateIcons"];
            CurrentDevice.InMultiWindowMode = json.ContainsKey("inMultiWindowMode")
                                              && (bool)json["inMultiWindowMode"];
            CurrentDevice.HasQwertyKeyboard = json.ContainsKey("hasQwertyKeyboard")
                                              && (bool)json["hasQwertyKeyboard"];

            // Without startTime, the fallback is the current UTC time as a Windows file time,
            // counted in 100-nanosecond ticks.
            CurrentSession.StartTime = json.ContainsKey("startTime")
                ? (long) json["startTime"]
                : DateTime.UtcNow.ToFileTimeUtc();

            CurrentSession.UnityLoadingTime = json.ContainsKey("lifeTime")
                ? (long) json["lifeTime"]
                : 0;

            CurrentSession.LibraryVersion = json.ContainsKey("libVersion")
                ? json["libVersion"].ToString()
                : "0.0.0";

            CurrentDevice.IsSamsungDex = IsSamsungDex();

            // Visibility is assumed on at start; the lock state comes from the native
            // pointer-capture flag.
            CurrentDevice.Cursor = new CursorData {
                IsLocked = json.ContainsKey("pointerCaptured") && (bool)json["pointerCaptured"],
                IsVisible = true
            };

            // The native library must report exactly this version string. A mismatch is logged and
            // sent to OnPlatformError, but loading continues.
            if ("2.4.3".Equals(CurrentSession.LibraryVersion) == false)
            {
                OnPlatformErrorEvent("Plugin and native versions doesn't equals: " + "2.4.3" + " and " +
                                     CurrentSession.LibraryVersion);
            }
        }

        /// <summary>
        /// Unity runs this at load. The dispatcher thread starts before handler registration and
        /// analytics setup.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        private static void InternalInitialize()
        {
            JniDispatcher.Initialize();

            JavaMessageHandler.Register();
            
            FirebaseAnalytics.Setup();
        }

        /// <summary>
        /// Runs synchronously on the caller's thread and builds fresh Java objects on every call.
        /// It returns null when the native call returns null.
        /// </summary>
        public static Dictionary<string, object> GetLaunchOptions()
        {
            var intent = UtilsJClass.CallStatic<AndroidJavaObject[]>("getLaunchIntent");
            if (intent != null)
            {
                var launchOptions = new Dictionary<string, object>();
                // intent.Length / 2 is integer division, so the loop reads Length / 2 pairs. For
                // example, Length 4 gives a bound of 1.5, so i takes 0 and 1; Length 5 reads the
                // same two pairs and ignores index 4.
                for (var i = 0; i < intent.Length / 2 - 0.5; i++)
                {
                    var key = intent[2 * i].Call<string>("toString");
                    if (!string.IsNullOrEmpty(key))
                    {
                        launchOptions.Add(key, ConvertJavaPrimitive(intent[2 * i + 1]));
                    }
                }

                // Disposes every Java object not kept as a value: keys, skipped entries, and
                // objects already converted to C# primitives. Objects that ConvertJavaPrimitive
                // returned unchanged stay in the dictionary and remain live for the caller.
                for (var i = 0; i < intent.Length; i++)
                {
                    if (!launchOptions.ContainsValue(intent[i]))
                    {
                        intent[i]?.Dispose();
                    }
                }

                // A shortcut action is rewritten into shortcutData: an action such as
                // pkg.shortcuts.Daily becomes an id of "daily", and the action key is removed.
                // GetLaunchSource then classifies the launch as FromShortcut.
                if (launchOptions.ContainsKey("action"))
                {
                    var action = launchOptions["action"] as string;
                    if (!string.IsNullOrEmpty(action) && action.Contains(".shortcuts."))
                    {
                        var id = action.Substring(action.IndexOf(".shortcuts.", StringComparison.Ordinal) + ".shortcuts.".Length);
                        if (!string.IsNullOrEmpty(id))
                        {
                            launchOptions.Remove("action");
                            launchOptions.Add("shortcutData", new Dictionary<string, object>{ { "id", id.ToLower() } });
                        }
                    }
                }
                
                return launchOptions;
            }

            return null;
        }

        /// <summary>
        /// Keys are checked in a fixed priority, so options holding both localNotificationData and
        /// launchUri count as FromLocalPush. A push is detected by either its own data key or a
        /// google.message_id entry.
        /// </summary>
        public static LaunchSource GetLaunchSource()
        {
            var launchOptions = GetLaunchOptions();

            if (launchOptions == null)
            {
                return LaunchSource.Default;
            }

            if (launchOptions.ContainsKey("notificationData") || launchOptions.ContainsKey("google.message_id"))
            {
                return LaunchSource.FromPush;
            }

            if (launchOptions.ContainsKey("localNotificationData"))
            {
                return LaunchSource.FromLocalPush;
            }

            if (launchOptions.ContainsKey("shortcutData"))
            {
                return LaunchSource.FromShortcut;
            }

            if (launchOptions.ContainsKey("launchUri"))
            {
                return LaunchSource.FromUri;
            }

            return LaunchSource.Default;
        }

        /// <summary>
        /// Fetches the launch options twice, once inside GetLaunchSource and once here. A push
        /// recognised only by google.message_id has no notificationData string, so every param
        /// returns null. Otherwise the JSON string is parsed and the value's ToString result is
        /// returned.
        /// </summary>
        public static string GetLaunchPushParam(string param)
        {
            if (GetLaunchSource() != LaunchSource.FromPush)
            {
                return null;
            }

            object notificationData;
            GetLaunchOptions().TryGetValue("notificationData", out notificationData);
            var notification = notificationData as string;

            if (!string.IsNullOrEmpty(notification))
            {
                var push = Json.DeserializeAsObj(notification);

                if (push != null && push.ContainsKey(param))
                {
                    return push[param].ToString();
                }
            }

            return null;
        }

        public static void ShowToast(string message)
        {
            JniDispatcher.Dispatch(
                () => { UtilsJClass.CallStatic("showToast", message); }
            );
        }

        public static void EnableAnrWatchDog(bool enable)
        {
            JniDispatcher.Dispatch(
                () => { LoadJavaClass("com.solvovel.nativeservices.anr.ANRController").CallStatic(enable ? "enableWatchDog" : "disableWatchDog"); }
            );
        }

        /// <summary>
        /// Unlike the dispatched calls, this runs synchronously on the caller's thread and returns
        /// the native long result.
        /// </summary>
        public static long CauseAnr()
        {
            return LoadJavaClass("com.solvovel.nativeservices.anr.ANRController").CallStatic<long>("causeAnr");
        }

        /// <summary>
        /// The class is resolved by the native utility's getJavaClass method, and the caller owns
        /// the returned object; NotificationManagement and ShareApi dispose it with using.
        /// </summary>
        public static AndroidJavaClass LoadJavaClass(string className)
        {
            return UtilsJClass.CallStatic<AndroidJavaClass>("getJavaClass", className);
        }

        public static void ShowNotificationSettings()
        {
            JniDispatcher.Dispatch(
                () => { UtilsJClass.CallStatic("showNotificationSettings"); }
            );
        }

        /// <summary>
        /// Maps boxed String, Integer, Float and Boolean values to C# values by their runtime class
        /// name. Any other type, such as java.lang.Long, is returned as the AndroidJavaObject
        /// itself.
        /// </summary>
        private static object ConvertJavaPrimitive(AndroidJavaObject obj)
        {
            if (obj == null)
            {
                return null;
            }

            switch (obj.Call<AndroidJavaObject>("getClass").Call<string>("getName"))
            {
                case "java.lang.String":
                    return obj.Call<string>("toString");
                case "java.lang.Integer":
                    return obj.Call<int>("intValue");
                case "java.lang.Float":
                    return obj.Call<float>("floatValue");
                case "java.lang.Boolean":
                    return obj.Call<bool>("booleanValue");
            }

            return obj;
        }

        internal static void OnNetworkStateChangedEvent(string networkType)
        {
            // The field is updated before handlers run, so they read the new value from
            // CurrentDevice.
            CurrentDevice.NetworkType = networkType;
            OnNetworkStateChanged?.Invoke(networkType);
        }

        internal static void OnPlatformErrorEvent(string errorMessage)
        {
            // Logs the error even when there are no subscribers.
            Debug.LogError(errorMessage);
            OnPlatformError?.Invoke(errorMessage);
        }

        /// <summary>
        /// Refreshes only the multi-window, keyboard and DeX fields; display metrics and the other
        /// startup values are left as they were. Missing keys reset the flags to false. Data that
        /// cannot be parsed raises OnPlatformError instead of the configuration event.
        /// </summary>
        internal static void OnConfigurationChangedEvent(string configurationData)
        {
            var info = Json.DeserializeAsObj(configurationData);
            if (info == null)
            {
                OnPlatformErrorEvent("Failed to deserialize configuration data");
                return;
            }

            CurrentDevice.InMultiWindowMode = info.ContainsKey("inMultiWindowMode") && (bool)info["inMultiWindowMode"];
            CurrentDevice.HasQwertyKeyboard = info.ContainsKey("hasQwertyKeyboard") && (bool)info["hasQwertyKeyboard"];
            CurrentDevice.IsSamsungDex = IsSamsungDex();

            OnDeviceConfigurationChanged?.Invoke(CurrentDevice);
        }

        /// <summary>
        /// Reads the desktop-mode constant and the current mode from the activity's Configuration
        /// through JNI field lookups, and reports DeX only when the two match. A zero constant, a
        /// null configuration, or any failure such as a missing field yields false.
        /// </summary>
        private static bool IsSamsungDex()
        {
            try
            {
                var cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                var activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
                var configuration = activity.Call<AndroidJavaObject>("getResources").Call<AndroidJavaObject>("getConfiguration");
                if (configuration != null)
                {
                    var semDesktopModeEnabled = configuration.GetStatic<int>("SEM_DESKTOP_MODE_ENABLED");
                    if (semDesktopModeEnabled != 0)
                    {
                        var semDesktopMode = configuration.Get<int>("semDesktopModeEnabled");
                        return semDesktopMode == semDesktopModeEnabled;
                    }
                }
            }
            catch { }

            return false;
        }
    }
}
