/*
 * Sends text, resource URIs or raw bytes to a native share helper, with each request queued on the
 * JNI dispatcher thread.
 */
using UnityEngine;

namespace ZENRIVAN.NativeServices
{
    public static class ShareApi
    {
        /// <summary>
        /// Null or empty input is dropped silently, and no error is reported.
        /// </summary>
        public static void ShareText(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                JniDispatcher.Dispatch(
                    () => { PlatformManagement.LoadJavaClass("com.solvovel.nativeservices.tools.ShareApi").CallStatic("shareText", text); }
                );
            }
        }

        /// <summary>
        /// Only the URI is checked; text may be null and is passed through as it is.
        /// </summary>
        public static void ShareResource(string resourceUri, string text)
        {
            if (!string.IsNullOrEmpty(resourceUri))
            {
                JniDispatcher.Dispatch(
                    () => { PlatformManagement.LoadJavaClass("com.solvovel.nativeservices.tools.ShareApi").CallStatic("shareResource", resourceUri, text); }
                );
            }
        }

        public static void ShareData(byte[] data, string mimeType, string text)
        {
            if (data != null && data.Length > 0)
            {
                // The array is captured by reference, so any changes made before the JNI thread
                // runs the action are what gets shared.
                JniDispatcher.Dispatch(
                    () => { PlatformManagement.LoadJavaClass("com.solvovel.nativeservices.tools.ShareApi").CallStatic("shareData", data, mimeType, text); }
                );
            }
        }
    }
}
