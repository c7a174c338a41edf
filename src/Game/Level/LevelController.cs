/*
 * Loads scenes by name or build index and invokes a caller's callback once the requested scene is
 * active. LoadSceneWithBgFreeze shows a battle background prefab and then calls LoadScene.
 * LoadScene reports analytics, shows the loading background and starts a coroutine that drops
 * atlas-backed Images, switches to a blank scene, waits for unused resources to unload and then
 * calls LoadSceneImmediate. LoadSceneImmediate records the target, queues the callback and starts
 * the Unity load. OnSceneLoaded, hooked between Begin and End, matches the loaded scene against
 * that target and fires the queued callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Core;
using Game.Resource;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game.Level
{
    public class LevelController : Service
    {
        #region Fields

        /// <summary>
        /// Cleared before the unload starts and set by UnloadFinished; LoadAfterBlank polls it
        /// every frame.
        /// </summary>
        private bool _unloadFinished;
        /// <summary>
        /// Intermediate scene shown between levels so the old level's assets become unused;
        /// CheckTargetLevel ignores its loads.
        /// </summary>
        private const string _emptyLevelName = "Blank";
        private const string _bgShowerPrefab = "UI/battlebg";
        /// <summary>
        /// The target name takes precedence; when it is null or empty, _targetLevelIndex is used
        /// instead, and -1 there means no target is pending.
        /// </summary>
        private string _targetLevelName;
        private int _targetLevelIndex;

        #endregion


        #region Properties

        /// <summary>
        /// Collects the loadedDelegate callbacks; CheckTargetLevel empties it before invoking, so
        /// each callback fires at most once.
        /// </summary>
        public event Action TargetLevelLoadedEvent;
        /// <summary>
        /// Raised with false when LoadSceneImmediate starts a load and with true after every scene
        /// load, including the blank scene.
        /// </summary>
        public event Action<bool> LevelLoadingEvent;

        #endregion


        #region Constructor

        public LevelController() { }

        #endregion


        #region Service

        public override void Begin()
        {
            // Begin must run before any load; otherwise CheckTargetLevel is never reached and
            // queued callbacks never fire.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        public override void End()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        #endregion


        #region LevelLoading

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            CheckTargetLevel(scene.buildIndex);

            if (LevelLoadingEvent != null)
            {
                LevelLoadingEvent(true);
            }
        }

        public void LoadSceneWithBgFreeze(string levelName, int levelIndex, Action loadedDelegate, string source)
        {
            // The load starts only when the instantiated BattleBgShower invokes OnInitFinished.
            UnityEngine.Object.Instantiate(Resources.Load<BattleBgShower>(_bgShowerPrefab)).OnInitFinished = () =>
            {
                LoadScene(levelName, levelIndex, loadedDelegate, source);
            };
        }

        public void LoadScene(string levelName, int levelIndex, Action loadedDelegate, string source)
        {
            AnalyticsUtils.LevelControllerLoadLevel(levelName, levelIndex, SceneManager.GetActiveScene().buildIndex, SceneManager.GetActiveScene().name, source);

            ApplicationContext.ShowPreloadingService.ShowLoadingBg(levelName);
            ApplicationContext.CoroutineRunner.Start(LoadAfterBlank(levelName, levelIndex, loadedDelegate));
        }

        public void LoadSceneImmediate(string levelName, int levelIndex, Action loadedDelegate, string source)
        {
            // A name wins over an index. ("Arena", 3) stores the name, forces the index to -1 and
            // loads by name. (null, 3) loads build index 3. (null, -1) or ("", -1) returns without
            // doing anything.
            if (string.IsNullOrEmpty(levelName))
            {
                if (levelIndex < 0)
                {
                    return;
                }

                _targetLevelName = null;
                _targetLevelIndex = levelIndex;
            }
            else
            {
                _targetLevelName = levelName;
                // The chained assignment also overwrites the parameter, so analytics receives -1
                // and the branch below loads by name.
                _targetLevelIndex = levelIndex = -1;
            }

            AnalyticsUtils.LevelControllerLoadLevel(levelName, levelIndex, SceneManager.GetActiveScene().buildIndex, SceneManager.GetActiveScene().name, source);
            ApplicationContext.ShowPreloadingService.ShowLoadingBg(levelName);

            // The callback is added before the load starts so CheckTargetLevel finds it. If this
            // is called again before the target arrives, all added callbacks fire together.
            TargetLevelLoadedEvent += loadedDelegate;

            if (LevelLoadingEvent != null)
            {
                LevelLoadingEvent(false);
            }

            if (levelIndex < 0)
            {
                SceneManager.LoadScene(levelName);
            }
            else
            {
                SceneManager.LoadScene(levelIndex);
            }
        }

        private IEnumerator LoadAfterBlank(string levelName, int levelIndex, Action loadedDelegate)
        {
            // do-while waits at least one frame, then keeps waiting while the resources service is
            // still unloading.
            do
            {
                yield return new WaitForEndOfFrame(); // waiting for loading process to complete before unloading resources
            }
            while (ApplicationContext.ResourcesService.UnloadInProcess);

            //HACK release atlasses, hraphics uses atlas 

            Image[] textures = UnityEngine.Object.FindObjectsOfType<Image>();
            // Holds atlas texture names already handled. Only the first Image found per texture
            // name containing "Atlas" has its Image component destroyed; later Images with the
            // same texture are skipped.
            List<string> atlassessList = new List<string>();
            for (int i = 0; i < textures.Length; i++)
            {
                if (textures[i].sprite != null && textures[i].sprite.texture.name.Contains("Atlas") && !atlassessList.Contains(textures[i].sprite.texture.name))
                {
                    atlassessList.Add(textures[i].sprite.texture.name);
                    UnityEngine.Object.Destroy(textures[i]);
                }
            }
            
            // Switching to the blank scene unloads the current level, so its assets count as
            // unused for UnloadAllUnused below.
            SceneManager.LoadScene(_emptyLevelName);

            yield return new WaitForEndOfFrame();

            // Reset before subscribing so a flag left over from an earlier unload cannot end the
            // wait early.
            _unloadFinished = false;

            // Subscribed before UnloadAllUnused so its finish notification is not missed.
            ApplicationContext.ResourcesService.OnUnloadFinished += UnloadFinished;
            ApplicationContext.ResourcesService.UnloadAllUnused();

            while (!_unloadFinished)
            {
                yield return new WaitForEndOfFrame(); // waiting for loading process to complete
            }

            // After the unload, one more physics step passes before the target load starts.
            yield return new WaitForFixedUpdate();

            // The coroutine ends by loading the real target, with "LevelController" as the
            // analytics source.
            LoadSceneImmediate(levelName, levelIndex, loadedDelegate, "LevelController");
        }

        private void UnloadFinished()
        {
            _unloadFinished = true;
            // The handler removes itself so later unloads started elsewhere do not touch the flag.
            ApplicationContext.ResourcesService.OnUnloadFinished -= UnloadFinished;
        }

        private void CheckTargetLevel(int levelIndex)
        {
            // A blank-scene load leaves the target and callbacks pending for the real load that
            // follows.
            if (SceneManager.GetActiveScene().name == _emptyLevelName)
            {
                return;
            }

            // Index targets compare against the loaded scene's build index. Name targets compare
            // case-insensitively against the active scene's name, so "arena" matches a scene named
            // "Arena".
            if (string.IsNullOrEmpty(_targetLevelName))
            {
                if (_targetLevelIndex == -1)
                {
                    return;
                }

                if (_targetLevelIndex != levelIndex)
                {
                    return;
                }
            }
            else
            {
                if (string.Compare(_targetLevelName, SceneManager.GetActiveScene().name,StringComparison.OrdinalIgnoreCase) != 0)
                {
                    return;
                }
            }

            // The target is cleared before callbacks run, so a callback that starts another load
            // sets a fresh target.
            _targetLevelName = null;
            _targetLevelIndex = -1;

            if (TargetLevelLoadedEvent != null)
            {
                // The delegate is copied and the event nulled before the call, so a callback that
                // queues a new loadedDelegate does not have it fired immediately.
                var loadedDelegate = TargetLevelLoadedEvent;
                TargetLevelLoadedEvent = null;
                loadedDelegate();
            }
        }
        #endregion
    }

}// Game.Level
