/*
 * Loads extra scenes additively for the current match type. If a match already exists in Start,
 * its type's scenes load at once; otherwise the component subscribes to MatchInitedMessage and
 * loads when the message arrives. Every configured entry whose type matches is used in array
 * order, and entries with no scenes only log a warning. GameModeAdditionalContent is the
 * serialized pairing of a match type with scene names, set in the inspector.
 */
using System;
using Game.Mail;
using Game.Match;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Packages.Match.Scripts.AdditionalContentLoadingForBattle
{
    public class BattleAdditiveScenesLoader : MonoBehaviour, IMailSubscriber<MatchInitedMessage>
    {
        [SerializeField] private GameModeAdditionalContent[] _scenesByMode;

        private void Start()
        {
            var match = Game.Match.Match.instance;
            if (match == null)
            {
                // With no match yet, loading waits for MatchInitedMessage. The subscription lasts
                // until the component is disabled, so every such message loads the scenes again.
                MailMessenger.Subscribe(this);
            }
            else
            {
                var type = match.matchType;
                LoadAdditionalContent(type);
            }
        }

        private void OnDisable()
        {
            // Runs even if Start never subscribed.
            MailMessenger.Unsubscribe(this);
        }

        /// <summary>
        /// The scenes are chosen by the type carried in the message, not by reading Match.instance.
        /// </summary>
        public void MailReceived(MatchInitedMessage message)
        {
            LoadAdditionalContent(message.Type);
        }

        private void LoadAdditionalContent(MatchType matchType)
        {
            Debug.LogFormat("[BattleAdditiveScenesLoader] Load scenes for mode:[{0}]", matchType);
            foreach (var scenes in _scenesByMode)
            {
                if (scenes.Type == matchType)
                {
                    if (scenes.AdditiveScenes == null || scenes.AdditiveScenes.Length == 0)
                    {
                        Debug.LogWarningFormat("[BattleAdditiveScenesLoader] Null or empty additive scene list for mode:[{0}]", matchType);
                        // Skips only this entry, so other entries for the same mode still load.
                        continue;
                    }

                    LoadAdditive(scenes.AdditiveScenes);
                }
            }
        }

        private void LoadAdditive(string[] additiveScenes)
        {
            if (additiveScenes == null)
            {
                return;
            }

            foreach (var scene in additiveScenes)
            {
                Debug.LogFormat("[BattleAdditiveScenesLoader] Load additive scene:[{0}] ", scene);
                // Additive mode keeps the battle scene loaded; scenes are requested one after
                // another in list order.
                SceneManager.LoadScene(scene, LoadSceneMode.Additive);
            }
        }
    }

    [Serializable]
    public class GameModeAdditionalContent
    {
        [SerializeField] private MatchType _type;

        [SerializeField] private string[] _additiveScenes;

        public MatchType Type
        {
            get { return _type; }
        }

        public string[] AdditiveScenes
        {
            get { return _additiveScenes; }
        }
    }
}
