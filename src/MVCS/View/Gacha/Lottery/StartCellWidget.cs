/*
 * Drives the position marker on the board's start cell. Callers pass whether this cell is the
 * current position, and the marker's Animator either jumps to a static visible or hidden state or
 * plays a fade in or fade out. The four state hashes are computed once and shared by all
 * instances.
 */
using MVCS.View.Gacha.Lottery.Widgets;
using Solvovel.App.Components.Links;
using UnityEngine;
using Animator = UnityEngine.Animator;
using DisposeSyntax = Solvovel.App.Utils.DisposableManagement.DisposeSyntax;

namespace MVCS.View.Gacha.Lottery {
    public class StartCellWidget : LinkNode, System.IDisposable, IMonopolyFieldItem {
        private static readonly int FadeInHash = Animator.StringToHash("fade-in");
        private static readonly int FadeOutHash = Animator.StringToHash("fade-out");
        private static readonly int VisibleHash = Animator.StringToHash("visible");
        private static readonly int HiddenHash = Animator.StringToHash("hidden");

        public StartCellWidget() {
        }

        /// <summary>
        /// Resolved through its link key on every access rather than cached.
        /// </summary>
        private Animator PositionMarkerAnimator {
            get { return RequireComponent<Animator>("#item#startState#positionMarker"); }
        }

        /// <summary>
        /// With force, the marker snaps to visible or hidden and its active flag is set to match,
        /// so a hidden marker is also switched off. Otherwise the object is activated first,
        /// because an Animator on an inactive GameObject does not play. It stays active after
        /// fading out.
        /// </summary>
        public void SetCurrentPosition(bool isCurrentPosition, bool force = false) {
            if(force) {
                PositionMarkerAnimator.Play(isCurrentPosition ? VisibleHash : HiddenHash);
                PositionMarkerAnimator.gameObject.SetActive(isCurrentPosition);
            } else {
                PositionMarkerAnimator.gameObject.SetActive(true);
                PositionMarkerAnimator.Play(isCurrentPosition ? FadeInHash : FadeOutHash);
            }
        }

        public void Dispose() {
            DisposeSyntax.DisposeBy(this);
        }
    }
}
