/*
 * Sits on the UI root canvas and gives access to the child managers, finding each with
 * GetComponentInChildren on first access and caching it. It exposes the canvas pixel-perfect flag
 * and the canvas scaler's factor. When destroyed, it tells CoreGameUI to drop its cached root
 * reference.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Game.Core;

namespace GameUI
{
    /// <summary>
    /// Unity adds ChangeScaleFactorByHeight automatically when this component is added, so the two
    /// are always on the same object.
    /// </summary>
    [RequireComponent(typeof(ChangeScaleFactorByHeight))]
    public class CoreGameUIRoot : MonoBehaviour
    {
        private ScreensManager _screensManager;
        private ScreenPartsContainer _panelsContainer;
        private DialogManager _dialogManager;
        private FadeInOutController _fadeInOutController;
        private UpgradeNotificationController _upgradeNotificationController;
		private UnityEngine.UI.CanvasScaler _canvasScaler;

        #region Public area

        public ScreensManager ScreensManager
        {
            get
            {
                // When no child has the component, the field stays null and each access searches
                // again; the other manager getters follow the same pattern.
                return _screensManager ?? (_screensManager = GetComponentInChildren<ScreensManager>());
            }
        }

        public ScreenPartsContainer PanelsContainer
        {
            get
            {
                return _panelsContainer ?? (_panelsContainer = GetComponentInChildren<ScreenPartsContainer>());
            }
        }

        public DialogManager DialogManager
        {
            get
            {
                return _dialogManager ?? (_dialogManager = GetComponentInChildren<DialogManager>());
            }
        }

        public FadeInOutController FadeInOutController
        {
            get
            {
                return _fadeInOutController ?? (_fadeInOutController = GetComponentInChildren<FadeInOutController>());
            }
        }

        public UpgradeNotificationController UpgradeNotificationController
        {
            get
            {
                return _upgradeNotificationController ?? (_upgradeNotificationController = GetComponentInChildren<UpgradeNotificationController>());
            }
        }

		public bool PixelPerfect
		{
			get
			{
				// Reads the Canvas on the same object on every access, so a Canvas must be present
				// here.
				return GetComponent<Canvas>().pixelPerfect;
			}
			set
			{
				GetComponent<Canvas>().pixelPerfect = value;
			}
		}

        public float ScaleFactor
        {
            get
            {
				// The scaler is looked up once and cached; a CanvasScaler must be on this object.
				if (_canvasScaler == null)
				{
					_canvasScaler = GetComponent<UnityEngine.UI.CanvasScaler>();
				}

				return _canvasScaler.scaleFactor;                
            }
        }
        #endregion

        private void OnDestroy()
        {
			// Without this, CoreGameUI would keep returning the destroyed root instead of finding
			// a new one.
			if (MenuContext.CoreGameUI != null)
            {
                MenuContext.CoreGameUI.Clear();
            }
        }
    }
}
