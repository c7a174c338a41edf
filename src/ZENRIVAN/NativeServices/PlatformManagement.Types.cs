/*
 * Holds the data types that PlatformManagement fills from native JSON: device, session, display
 * and cursor state, plus the launch-source categories. Setters are internal, so only this assembly
 * updates the values. The cursor type sends its changes to native code through the JNI dispatcher
 * and stores a new state only after the native side confirms it.
 */
using ZENRIVAN.NativeServices.Internal;
using UnityEngine;

namespace ZENRIVAN.NativeServices
{
    public static partial class PlatformManagement
    {
        /// <summary>
        /// Returned by GetLaunchSource, which tests push first, then local push, then shortcut,
        /// then URI.
        /// </summary>
        public enum LaunchSource
        {
            Default = 0,
            FromPush = 1,
            FromLocalPush = 2,
            FromShortcut = 3,
            FromUri = 4
        }

        public class DeviceInfo
        {
            public string DeviceName { get; internal set; }

            public string OsVersion { get; internal set; }

            public string NetworkOperator { get; internal set; }

            public string NetworkType { get; internal set; }

            public bool SupportsAlternateIcons { get; internal set; }

            public DisplayMetrics DisplayMetrics { get; internal set; }
            
            public bool InMultiWindowMode { get; internal set; }
            
            public bool HasQwertyKeyboard { get; internal set; }

            public CursorData Cursor { get; internal set; }

            public bool IsSamsungDex { get; internal set; }

            /// <summary>
            /// Returns false whenever DeX is detected, even with active touches; otherwise it
            /// returns true only while at least one touch is down this frame.
            /// </summary>
            public bool IsTouchInput()
            {
                return !IsSamsungDex && Input.touchCount > 0;
            }
        }

        public class SessionInfo
        {
            public string LibraryVersion { get; internal set; }

            public long StartTime { get; internal set; }

            public long UnityLoadingTime { get; internal set; }
        }

        public class DisplayMetrics
        {
            public int Width { get; internal set; }

            public int Height { get; internal set; }

            public int Density { get; internal set; }
        }

        public class CursorData
        {
            internal bool IsVisible;

            internal bool IsLocked;

            /// <summary>
            /// The setter is asynchronous: the getter keeps reporting the old value until the
            /// native call on the JNI thread returns true, and a false result leaves it unchanged.
            /// Setting the same value again before that completes queues another call, because the
            /// field has not changed yet.
            /// </summary>
            public bool Visible
            {
                get { return IsVisible; }
                set
                {
                    if (value == IsVisible)
                    {
                        return;
                    }

                    JniDispatcher.Dispatch(() =>
                    {
                        const int customIcon = 1000;
                        const int systemDefault = 0;
                        const int systemNotSet = -1;

                        // Showing the cursor requests code 1000. Hiding it asks for -1 on DeX and
                        // 0 elsewhere.
                        if (UtilsClass.CallStatic<bool>(
                            "setPointerIcon",
                            value ? customIcon : CurrentDevice.IsSamsungDex ? systemNotSet : systemDefault))
                        {
                            IsVisible = value;
                        }
                    });
                }
            }

            public bool Locked
            {
                get { return IsLocked; }
                set
                {
                    if (value == IsLocked)
                    {
                        return;
                    }

                    JniDispatcher.Dispatch(() =>
                    {
                        // Follows the same confirm-then-store rule as Visible: IsLocked changes
                        // only when setPointerCapture reports success.
                        if (UtilsClass.CallStatic<bool>("setPointerCapture", value))
                        {
                            IsLocked = value;
                        }
                    });
                }
            }
        }
    }
}
