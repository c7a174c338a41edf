/*
 * Mail message that reports a camera or light change relevant to shadows, carrying both objects
 * and an enum naming which one changed.
 */
using Game.Mail;
using UnityEngine;

namespace Game.LOD
{
    public class ShadowsParamsUpdated : MailMessage
    {
        public enum ParamUpdated
        {
            CameraUpdated,
            LightUpdated,
        }

        public ShadowsParamsUpdated(UnityEngine.Camera camera, Light shLight, ParamUpdated par,
            StorageType stType = StorageType.IMMEDIATE_NOTIFICATION)
            : base(stType, GenMessageId("ShParams"))
        {
            cam = camera;
            light = shLight;
            param = par;
        }

        public UnityEngine.Camera cam { get; protected set; }
        public Light light { get; protected set; }
        public ParamUpdated param { get; protected set; }
    }
}
