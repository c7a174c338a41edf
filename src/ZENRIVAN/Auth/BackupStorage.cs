/*
 * Stores per-user strings through an Android preferences class, and null or empty keys throw
 * ArgumentException.
 */
using System;
using UnityEngine;

namespace ZENRIVAN.Auth
{
  public static class BackupStorage
  {
    public static string GetString(string key)
    {
      if (string.IsNullOrEmpty(key)) { throw new ArgumentException("Key must not be empty"); }
      // This only logs an error, so the read still goes ahead before initialization.
      if (!Auth.IsInitialized) { Debug.LogError("Don't use BackupStorage before Auth.IsInitialized"); }
      return new AndroidJavaClass("com.solvovel.auth.AuthPreferences").CallStatic<string>("getUserString", key);
    }
        
    public static void SetString(string key, string value)
    {
      if (string.IsNullOrEmpty(key)) { throw new ArgumentException("Key must not be empty"); }
      // The write waits for Auth initialization through OnInitialized, and it runs at once if
      // initialization has already happened.
      Auth.OnInitialized += _ => new AndroidJavaClass("com.solvovel.auth.AuthPreferences").CallStatic("setUserString", key, value);
    }
  }
}
