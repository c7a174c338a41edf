/*
 * On enable, mails the attached Light to ShadowsRenderer as its new shadow light.
 */
using UnityEngine;
using Game.LOD;
using Game.Mail;

[RequireComponent(typeof(Light))]
public class ShadowLight : MonoBehaviour
{
    private void OnEnable()
    {
        MailMessenger.AddMessageToInbox(new ShadowsParamsUpdated(null, GetComponent<Light>(), ShadowsParamsUpdated.ParamUpdated.LightUpdated, MailMessage.StorageType.IMMEDIATE_NOTIFICATION));
    }

}
