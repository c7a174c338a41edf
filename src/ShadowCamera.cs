/*
 * On enable, mails this camera to the shadow system as a camera update; before each render it
 * calls PreRender, which ShadowsRenderer sets to RenderShadow.
 */
using System;
using UnityEngine;
using Game.LOD;
using Game.Mail;

[RequireComponent(typeof(Camera))]
public class ShadowCamera : MonoBehaviour
{
    public Action PreRender;

    private void OnEnable()
    {
        MailMessenger.AddMessageToInbox(new ShadowsParamsUpdated(GetComponent<Camera>(), null , ShadowsParamsUpdated.ParamUpdated.CameraUpdated, MailMessage.StorageType.IMMEDIATE_NOTIFICATION));
    }

    public void OnPreRender()
    {
        if (PreRender != null)
        {
            PreRender();
        }
    }

}
