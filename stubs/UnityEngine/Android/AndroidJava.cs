// Stand-in for the Unity engine (UnityEngine): the Android Java bridge (AndroidJavaObject,
// AndroidJavaClass, AndroidJavaProxy, AndroidJNI). There is no Java side here: every call is
// accepted and answers the default of its return type (null, 0 or false), and no proxy is called
// back; only the Java part of the project's native services plugin answers as the build ships it
// (its version in the session info, with the device's keyboard where the host's start makes the
// device one with a keyboard, a handle to the class asked for by name, and the pointer icon taken
// as a device takes it).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        // The native services plugin's Java class, and the plugin version the build ships.
        private const string NativeServicesUtils = "com.solvovel.nativeservices.Utils";
        private const string NativeServicesVersion = "2.4.3";

        internal string ClassName;

        /// <summary>The device has a hardware (QWERTY) keyboard: the host's start sets it before the app runs.</summary>
        public static bool DeviceHasQwertyKeyboard;

        public T Call<T>(string methodName, params object[] args)
        {
            return default(T);
        }

        public T Get<T>(string fieldName)
        {
            return default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            return default(T);
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (ClassName == NativeServicesUtils)
            {
                if (methodName == "getSessionInfo" && typeof(T) == typeof(string))
                    return (T)(object)("{\"libVersion\":\"" + NativeServicesVersion + "\"" + (DeviceHasQwertyKeyboard ? ",\"hasQwertyKeyboard\":true" : "") + "}");
                if (methodName == "getJavaClass" && typeof(T) == typeof(AndroidJavaClass))
                    return (T)(object)new AndroidJavaClass((string)args[0]);
                if (methodName == "setPointerIcon" && typeof(T) == typeof(bool))
                    return (T)(object)true;
            }
            return default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            ClassName = className;
        }
    }

    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface)
        {
        }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread()
        {
            return 0;
        }

        public static int DetachCurrentThread()
        {
            return 0;
        }
    }
}
