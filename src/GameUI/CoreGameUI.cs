/*
 * Service that finds and caches the scene's UI root, loads UI prefabs from Resources, and owns the
 * loading splash and the quit confirmation popup. UIRoot is located by object name and cached;
 * CoreGameUIRoot calls Clear when it is destroyed, so the next access searches again. It also
 * holds garage and mech-list selection state that other code sets and reads. Begin and End do
 * nothing, so the helpers work as soon as the service exists.
 */
using Game.Core;
using Game.Localization;
using Game.Mail;
using UnityEngine;
using Battlehub.Utils;


namespace GameUI
{
    /// <summary>
    /// GUI сервис отвечает за создание экранов и всплывающих окон в игре.
    /// </summary>
    public class CoreGameUI : Service
    {
        /// <summary>
        /// Cached root component, filled by the UIRoot getter and reset to null by Clear.
        /// </summary>
        private CoreGameUIRoot _uiRoot;
        /// <summary>
        /// Created on the first ShowLoadingSplash call and reused afterwards.
        /// </summary>
        private LoadingPopup   _loadingSplash;
        private MechFullInfo   _selectedMech;
        private bool           _isLoadingScreen;

        #region Public area

        /// <summary>
        /// Текущий выделенный и отображаемый мех в Сборочном цехе
        /// </summary>
        public MechFullInfo GarageSelectedMech { get; set; }

        public MechFullInfo MechListSelectedMech { get; set; }

        public int ChangingGarageSlot { get; set; }
        #endregion


        #region Loading spashScreen

        /// <summary>
        /// The splash is created even when no UI root exists yet. Show is only called when the
        /// screens manager has a current screen; otherwise the call just creates it.
        /// </summary>
        public void ShowLoadingSplash (bool showImmediately = true)
        {
            if (_loadingSplash == null)
            {
                _loadingSplash = LoadingPopup.Create (true);
                // Unity UI draws later siblings on top, so moving it last keeps the splash above
                // UI created earlier under the same parent.
                _loadingSplash.transform.SetAsLastSibling ();
            }

            if (UIRoot == null || UIRoot.ScreensManager == null)
            {
                return;
            }

            if (UIRoot.ScreensManager.currentScreen != null)
            {
                _loadingSplash.Show (showImmediately);
            }
        }

        public void HideLoadingSplash ()
        {
            if (_loadingSplash != null)
            {
                _loadingSplash.Hide ();
            }
        }

        #endregion

		/// <summary>
		/// Both callbacks may be null. The Cancel button is marked with the Good decision colour,
		/// while OK has none set. The popup is created with a null second argument.
		/// </summary>
		public UniversalPopup ShowQuitApplicationPopup (System.Action onOk, System.Action onCancel = null)
		{
            var parameters = new UniversalPopupParameters
            {
                MainText = Localization.GetText("Leave Application Dialog Message", false),
                HideButton = true,
                DialogType = UniversalPopupParameters.PopupType.DialogWithoutResources,
                Buttons = new ButtonForPopupParameters[]
                {
                    new ButtonForPopupParameters{ Text = Localization.GetText("OK", true), OnClick = onOk, Sound = UISounds.Click },
                    new ButtonForPopupParameters{ Text = Localization.GetText("CANCEL", true), Decision = ButtonDecisionColor.Good, OnClick = onCancel, Sound = UISounds.Cancel }
                }
            };

            return UniversalPopup.Create(parameters, null);
		}

        public T GetUIScreenPart<T> (string partName, System.Action<T> onInit)
            where T : BaseUIScreenPart
        {
            // Starts from a null reference, so LoadUIScreenPart never takes its reuse path and
            // always instantiates a new part. The part is parented under the screens manager,
            // which requires UIRoot to exist. The result is null when the prefab is missing or
            // lacks T.
            BaseUIScreenPart b = null;
            var screen         = b as T;
            LoadUIScreenPart (ref screen, "UI/ScreenParts/" + partName, onInit, UIRoot.ScreensManager.transform);
            return screen;
        }

        /// <summary>
        /// Unlike LoadUIScreenPart, this always instantiates, even when the reference is already
        /// set, and leaves the instance active. It always reparents; a null parent puts it at the
        /// scene root. It returns false when the prefab is missing or has no T component.
        /// </summary>
        public bool LoadUIPrefab<T> (ref T screenPartInstance, string uiPrefabPath, System.Action<T> onInit, Transform parent)
            where T : MonoBehaviour
        {
            UnityEngine.GameObject prefab = (UnityEngine.GameObject)UnityEngine.Resources.Load (uiPrefabPath);

            if (prefab != null)
            {
                UnityEngine.GameObject instance = GameObject.Instantiate (prefab);
                T newScreenPart                 = instance.GetComponent<T> ();

                if (newScreenPart != null)
                {
                    screenPartInstance = newScreenPart;
                    instance.transform.SetParent (parent, false);

                    if (onInit != null)
                    {
                        onInit (newScreenPart);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same as the four-argument overload with no parent, so the instance stays at the scene
        /// root.
        /// </summary>
        public bool LoadUIScreenPart<T> (ref T screenPartInstance, string uiPrefabPath, System.Action<T> onInit)
            where T : BaseUIScreenPart
        {
            return LoadUIScreenPart (ref screenPartInstance, uiPrefabPath, onInit, null);
        }

        public bool LoadUIScreenPart<T> (ref T screenPartInstance, string uiPrefabPath, System.Action<T> onInit, Transform parent)
            where T : BaseUIScreenPart
        {
            // Reuse path: an already assigned reference returns true without loading anything, and
            // onInit is not called again.
            if (screenPartInstance != null)
            {
                return screenPartInstance != null;
            }

            UnityEngine.GameObject prefab = (UnityEngine.GameObject)UnityEngine.Resources.Load (uiPrefabPath);

            if (prefab != null)
            {
                UnityEngine.GameObject instance = GameObject.Instantiate (prefab);
                T newScreenPart                 = instance.GetComponent<T> ();

                if (newScreenPart != null)
                {
                    screenPartInstance = newScreenPart;

                    if (parent != null)
                    {
                        instance.transform.SetParent (parent, false);
                    }

                    if (onInit != null)
                    {
                        onInit (newScreenPart);
                    }

                    // Deactivation happens after onInit, so onInit sees an active object; the
                    // caller must activate the part before it appears.
                    instance.SetActive (false);
                    return true;
                }
            }

            return false;
        }

        public CoreGameUIRoot UIRoot
        {
            get
            {
                // GameObject.Find only returns active objects, so an inactive root is not found. A
                // failed search is not cached, and every access retries until a root is found.
                string uiRootObjName = "UIRoot";

                if (_uiRoot != null)
                {
                    return _uiRoot;
                }

                GameObject uiRootObj = GameObject.Find (uiRootObjName);

                if (uiRootObj != null)
                {
                    _uiRoot = uiRootObj.GetComponent<CoreGameUIRoot> ();
                }

                return _uiRoot;
            }
        }

        /// <summary>
        /// Reading this may trigger the name search in UIRoot. The setter is empty.
        /// </summary>
        public bool IsPresent { get { return UIRoot != null; } private set {} }

        /// <summary>
        /// Drops the cached root so the next UIRoot access searches the scene again;
        /// CoreGameUIRoot.OnDestroy calls this.
        /// </summary>
        public void Clear ()
        {
            _uiRoot = null;
        }

        #region Service impl

        public override void Begin ()
        {
        }

        public override void End ()
        {
        }

		#endregion
    }
}
