// Stand-in for the Unity engine (UnityEngine): the Android Java bridge (AndroidJavaObject,
// AndroidJavaClass, AndroidJavaProxy, AndroidJNI). There is no Java side here: every call is
// accepted and answers the default of its return type (null, 0 or false), and no proxy is called back.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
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
