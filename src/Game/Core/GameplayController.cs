/*
 * Loads the gameplay UI from Resources once at Start. When the player should see the battle
 * tutorial, it also loads a tutorial UI, choosing the prefab by whether the current device has a
 * QWERTY keyboard. A device configuration change swaps the tutorial for the other prefab when that
 * choice flips. Init subscribes to the change event and OnDestroy unsubscribes. A missing path or
 * prefab is logged as an error and skipped rather than thrown.
 */
using System;
using ZENRIVAN.NativeServices;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Core
{
    public class GameplayController : MonoBehaviour
    {
        [SerializeField] string _gameplayUIPath = "UI/GameplayUI";
        [SerializeField] string _tutorialUIPath = "UI/Tutorial";
        [SerializeField] string _tutorialPCUIPath = "UI/TutorialGameroom";

        /// <summary>
        /// The tutorial UI instance now shown, kept so it can be destroyed when the device switches
        /// layout.
        /// </summary>
        UnityEngine.Object _tutorialUi;
        /// <summary>
        /// Resource path of the chosen tutorial, or null when no tutorial was requested; the change
        /// handler compares against it to avoid reloading the same prefab.
        /// </summary>
        string _tutorialUiPathCurrent;

        void Awake()
        {
        }

        void Start()
        {
            Init();
        }

        void Init()
        {
            if (string.IsNullOrEmpty(_gameplayUIPath))
            {
                Debug.LogErrorFormat("[GameplayController] _gameplayUIPath is null or empty at {0}", SceneManager.GetActiveScene().name);
            }
            else
            {
                UnityEngine.Object gameplayUI = Resources.Load(_gameplayUIPath);

                if (gameplayUI == null)
                {
                    Debug.LogErrorFormat("[GameplayController] gameplayUI doesn't exist at path {0}; Scene: {1}", _gameplayUIPath, SceneManager.GetActiveScene().name);
                }
                else
                {
                    Instantiate(gameplayUI);
                }
            }

            // Both tutorial paths must be set before either is loaded, since the keyboard check
            // can select either one at any later change.
            if (string.IsNullOrEmpty(_tutorialUIPath))
            {
                Debug.LogErrorFormat("[GameplayController] _tutorialUIPath is null or empty at {0}", SceneManager.GetActiveScene().name);
            }
            else if (string.IsNullOrEmpty(_tutorialPCUIPath))
            {
                Debug.LogErrorFormat("[GameplayController] _tutorialPCUIPath is null or empty at {0}", SceneManager.GetActiveScene().name);
            }
            else
            {
                if (Player.ShouldShowBattleTutorial)
                {
                    // Devices that report a QWERTY keyboard get the PC layout; all others get the
                    // default tutorial.
                    _tutorialUiPathCurrent = PlatformManagement.CurrentDevice.HasQwertyKeyboard ? _tutorialPCUIPath : _tutorialUIPath;
                    UnityEngine.Object tutorialUI = Resources.Load(_tutorialUiPathCurrent);
                    if (tutorialUI == null)
                    {
                        Debug.LogErrorFormat("[GameplayController] tutorialUI doesn't exist at path {0}; Scene: {1}", _tutorialUiPathCurrent, SceneManager.GetActiveScene().name);
                    }
                    else
                    {
                        _tutorialUi = Instantiate(tutorialUI);
                    }
                }
            }

            // Subscribed even when no tutorial was loaded, so a later configuration change can
            // still create one.
            PlatformManagement.OnDeviceConfigurationChanged += PlatformManagementOnDeviceConfigurationChanged;
        }
        
        private void PlatformManagementOnDeviceConfigurationChanged(PlatformManagement.DeviceInfo deviceInfo)
        {
            // The event's device info is not used; the current device is queried again instead.
            var newUiPath = PlatformManagement.CurrentDevice.HasQwertyKeyboard ? _tutorialPCUIPath : _tutorialUIPath;
            if (newUiPath == _tutorialUiPathCurrent)
            {
                return;
            }
            
            // The old instance is destroyed before the new one is loaded, so at most one tutorial
            // UI exists at a time.
            if (_tutorialUi != null)
            {
                Destroy(_tutorialUi);
                _tutorialUi = null;
            }

            if (Player.ShouldShowBattleTutorial)
            {
                _tutorialUiPathCurrent = newUiPath;
                UnityEngine.Object tutorialUI = Resources.Load(_tutorialUiPathCurrent);
                if (tutorialUI == null)
                {
                    Debug.LogErrorFormat("[GameplayController] tutorialUI doesn't exist at path {0}; Scene: {1}", _tutorialUiPathCurrent, SceneManager.GetActiveScene().name);
                }
                else
                {
                    _tutorialUi = Instantiate(tutorialUI);
                }
            }
            else
            {
                // Clearing the path lets a later change load a tutorial again if the flag turns
                // back on.
                _tutorialUiPathCurrent = null;
            }
        }

        void OnDestroy()
        {
            // Removing the handler stops the static event from calling into a destroyed
            // controller.
            PlatformManagement.OnDeviceConfigurationChanged -= PlatformManagementOnDeviceConfigurationChanged;
        }

    }
}
