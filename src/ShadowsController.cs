/*
 * A service that owns the ShadowsRenderer: Begin instantiates its prefab from Resources and End
 * destroys it. The save and restore pair captures the renderer's light and camera and later hands
 * them back through mail.
 */
using Game.Core;
using UnityEngine;
using Game.LOD;
using Game.Mail;

public class ShadowsController:Service
{
    const string _shadowsApiProviderPrefabPath = "Core/ShadowsController";
    private ShadowsRenderer _shadowsApiProvider;

    public ShadowsController()
    {

    } 

    public override void Begin()
    {
        
        // End and SaveCurrentLightAndCamera read _shadowsApiProvider, so Begin must run before
        // either.
        _shadowsApiProvider = ((GameObject) Object.Instantiate(Resources.Load(_shadowsApiProviderPrefabPath))).GetComponent<ShadowsRenderer>();
       
    }

    public override void End()
    {
        _shadowsApiProvider.Release();
        _shadowsApiProvider = null;
    }

    public SavedShadowControllerParameters SaveCurrentLightAndCamera()
    {
        return new SavedShadowControllerParameters { _light = _shadowsApiProvider.ShadowLight , _camera = _shadowsApiProvider.WorldCamera }; 
    }

    public void RestoreSavedLightAndCamera(SavedShadowControllerParameters from)
    {
        // Restoring by mail lets ShadowsRenderer also hook the camera's PreRender, queue a
        // re-apply and reset its cascade selector, none of which setting its fields directly would
        // do.
        MailMessenger.AddMessageToInbox(new ShadowsParamsUpdated(from._camera, null, ShadowsParamsUpdated.ParamUpdated.CameraUpdated, MailMessage.StorageType.IMMEDIATE_NOTIFICATION)); 
        MailMessenger.AddMessageToInbox(new ShadowsParamsUpdated(null, from._light, ShadowsParamsUpdated.ParamUpdated.LightUpdated, MailMessage.StorageType.IMMEDIATE_NOTIFICATION));
    }

    public void Clear()
    {
       
    }

    public ShadowsRenderer ShadowsRenderer { get {return _shadowsApiProvider; } }
}
