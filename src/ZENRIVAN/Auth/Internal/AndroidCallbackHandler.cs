/*
 * Bridges a Java JSON callback interface to a C# handler. Java calls onHandleResult, whose name
 * must match the Java method, and the result's toString text is parsed as a JSON object and passed
 * to the handler. If there is no handler, the result is dropped, and text that is not a JSON
 * object makes Parse throw.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ZENRIVAN.Auth.Internal
{
  public class AndroidCallbackHandler : AndroidJavaProxy
  {
    public AndroidCallbackHandler(Action<JObject> resultHandler) : base("com.solvovel.auth.CallbackJsonHandler")
    {
      _resultHandler = resultHandler;
    }

    public void onHandleResult(AndroidJavaObject result)
    {
      if (_resultHandler != null)
      {
        var json = result.Call<string>("toString");
        var jObject = JObject.Parse(json);
        _resultHandler(jObject);
      }
    }

    private readonly Action<JObject> _resultHandler;
  }
}
