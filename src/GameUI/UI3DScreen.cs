/*
 * A 3D menu screen that, on Awake, deactivates itself and hands itself to the screens manager.
 * Whenever it is enabled, it copies its ambient light and fog fields into the global
 * RenderSettings, so the screen enabled last sets the scene look.
 */
using Game.Core;
using UnityEngine;

namespace GameUI
{
    public class UI3DScreen : MonoBehaviour
    {
        public Color Ambient = Color.black;
        public float AmbientIntensity = 0.5f;
        public Color FogColor = Color.black;
        public FogMode FogMode = FogMode.Linear;
        public float FogStart = 35;
        public float FogEnd = 240;

        protected virtual void Awake()
        {
            // Deactivating inside Awake suppresses the first OnEnable, so lighting is applied only
            // once the screens manager activates the screen.
            gameObject.SetActive(false);
            MenuContext.CoreGameUI.UIRoot.ScreensManager.Push3DScreen(this);
        }

        private void OnEnable()
        {
            RenderSettings.ambientLight = Ambient;
            RenderSettings.ambientIntensity = AmbientIntensity;
            RenderSettings.fogColor = FogColor;
            RenderSettings.fogMode = FogMode;
            RenderSettings.fogStartDistance = FogStart;
            RenderSettings.fogEndDistance = FogEnd;
        }
    }
}
