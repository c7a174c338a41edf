/*
 * Notifies event listeners first, then forces the resource release service to unload; the command
 * text is not used.
 */
using Game.Core;
using Scripts.Utils;
using System;
using UnityEngine;

public class LowMemoryReceiver : MonoBehaviour
{
    public event Action OnResourceReleaseRequest;

    public void ResourceReleaseRequest(string command)
    {
        OnResourceReleaseRequest.SafeInvoke();
        ApplicationContext.ResourceReleaseService.ForceUnload();
    }
}
