/*
 * Announces the local player's multi-kills. For each multi-kill the multi-kill service reports for
 * the player actor, it sets the localized streak text, plays the fade-in animation and plays a
 * streak sound. It subscribes in Awake, unsubscribes through May in OnDestroy, and can be
 * re-parented under another transform.
 */
using Game.Actor;
using Game.Core;
using Game.Localization;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class MultiKillView : MonoBehaviour
    {
        private const string FadeInAnimationName = "FadeIn";

        [SerializeField] private Animator _animator;
        [SerializeField] private Text _series;
        [SerializeField] private AudioSource _audio;
        [SerializeField] private AudioClip[] _clips;

        private void Awake()
        {
            MatchContext.MultiKillService.OnMultiKillHappened += MultiKillHappened;
        }

        private void OnDestroy()
        {
            MatchContext.MultiKillService
                .May(x => { x.OnMultiKillHappened -= MultiKillHappened; });
        }

        private void MultiKillHappened(IActor actor, short streakSize, short tokens)
        {
            if (actor == PlayerActor.instance)
            {
                SetText(Localization.GetText(MatchContext.MultiKillService.GetLocKeyForStreak(streakSize), true));
                // Streak sizes are clamped into the clip range. With 3 clips, streak 1 plays clip
                // 0, streak 5 plays clip 2, and streak 0 also plays clip 0.
                _audio.clip = _clips[Mathf.Clamp(streakSize, 1, _clips.Length) - 1];
                _audio.Play();
            }
        }

        private void SetText(string value)
        {
            UIUtils.SetValueToText(_series, value);
            _animator.Play(FadeInAnimationName, -1);
        }

        public void Reparent(Transform parent)
        {
            transform.SetParent(parent, false);
        }
    }
}
