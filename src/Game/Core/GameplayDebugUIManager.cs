/*
 * Loads and instantiates the gameplay debug UI prefab at Begin, then caches the clone and its
 * KothDebugInfo child for the show, hide and stats-toggle methods.
 */
using UnityEngine;

namespace Game.Core
{
    public class GameplayDebugUIManager : Service
    {
        public GameObject GamePlayDebugUi { get;  private set; }
        private KothDebugInfo KothDebugInfo { get; set; }

        public override void Begin()
        {
            Object.Instantiate(Resources.Load("UI/GameplayDebugUI"));
            OnSceneLoaded();
        }

        public override void End()
        {
        }

        public void HideUI()
        {
            GamePlayDebugUi.SetActive(false);
        }

        public void ShowUI()
        {
            GamePlayDebugUi.SetActive(true);
        }

        public void ShowHideKothInfo()
        {
            KothDebugInfo.ShowHideStats();
        }

        private void OnSceneLoaded()
        {
            // The instance is found by Unity's default "(Clone)" name rather than from
            // Instantiate's return value, so this string must track the prefab's name.
            GamePlayDebugUi = GameObject.Find("GameplayDebugUI(Clone)");
            KothDebugInfo = GamePlayDebugUi.GetComponentInChildren<KothDebugInfo>();
        }
    }
}
