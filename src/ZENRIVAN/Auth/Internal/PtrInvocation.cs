/*
 * Converts managed objects, usually callbacks, to and from IntPtr values through GCHandle, so they
 * can pass through native code as opaque pointers. ObjectToIntPtr allocates a handle that keeps
 * the object alive until it is freed. The IntPtrTo methods resolve the handle again, and the One
 * variants, or unpinHandle true, free it for callbacks that run once. A handle that has been freed
 * must not be resolved again.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace ZENRIVAN.Auth.Internal
{
  public static class PtrInvocation
  {
    // Action

    public static IntPtr ActionToIntPtr<T>(Action<T> action)
    {
      return ObjectToIntPtr(action);
    }

    public static Action IntPtrToAction(IntPtr handle)
    {
      return IntPtrToObject<Action>(handle, false);
    }

    public static Action IntPtrToActionOne(IntPtr handle)
    {
      return IntPtrToObject<Action>(handle, true);
    }

    public static Action<T> IntPtrToAction<T>(IntPtr handle)
    {
      return IntPtrToObject<Action<T>>(handle, false);
    }

    public static Action<T> IntPtrToActionOne<T>(IntPtr handle)
    {
      return IntPtrToObject<Action<T>>(handle, true);
    }

    // Object

    public static IntPtr ObjectToIntPtr(object obj)
    {
      if (obj == null)
      {
        // Zero stands for null in both directions, so a null callback makes the round trip without
        // any handle.
        return IntPtr.Zero;
      }

      var gcHandle = GCHandle.Alloc(obj);
      return GCHandle.ToIntPtr(gcHandle);
    }

    public static object IntPtrToObject(IntPtr handle, bool unpinHandle)
    {
      if (IntPtr.Zero.Equals(handle))
      {
        return null;
      }

      var gcHandle = GCHandle.FromIntPtr(handle);
      var value = gcHandle.Target;
      if (unpinHandle)
      {
        gcHandle.Free();
      }

      return value;
    }

    public static T IntPtrToObject<T>(IntPtr handle, bool unpinHandle)
      where T : class
    {
      if (IntPtr.Zero.Equals(handle))
      {
        return null;
      }

      var gcHandle = GCHandle.FromIntPtr(handle);

      try
      {
        // The finally block still frees the handle when the cast fails and unpinHandle is true,
        // and the exception is then rethrown.
        return (T)gcHandle.Target;
      }
      catch (InvalidCastException)
      {
        Debug.LogError("Handle pointed to unexpected type: " + gcHandle.Target + ". Expected " + typeof(T));
        throw;
      }
      finally
      {
        if (unpinHandle)
        {
          gcHandle.Free();
        }
      }
    }
  }
}
