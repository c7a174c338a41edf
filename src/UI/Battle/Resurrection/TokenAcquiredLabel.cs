/*
 * Shows the number of resurrection tokens just gained and plays the OnKill animation trigger. If
 * the resurrection service isn't enabled yet, the label hides and waits for the service's enabled
 * event before subscribing to currency changes. OnDestroy disposes the subscriptions tied to this
 * component.
 */
using Game.Core;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Game.Utils;

using Game.Match;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Battle.Resurrection
{
    public class TokenAcquiredLabel : MonoBehaviour
    {
        [SerializeField]
        private Text _resurrectionTokens;

        [SerializeField]
        private Animator _tokenAnimator;

        protected void Start()
        {
            if (MatchContext.ResurrectionService.IsEnabled == false)
            {
                MatchContext.ResurrectionService
                    .OnResurrectionServiceEnabled
                    .MapListener(Initialize)
                    .DisposeWith(this);
                gameObject.SetActive(false);
                return;
            }
            Initialize();
        }

        void Initialize()
        {
            gameObject.SetActive(true);
            MatchContext
                .ResurrectionService
                .OnResurrectionCurrencyCountChanged
                .MapListener(OnResurrectionTokenCountChanged)
                .DisposeWith(this);
        }

        protected void OnDestroy()
        {
            this.DisposeBy();
        }

        void OnResurrectionTokenCountChanged(long tokenDiff, long hardDiff)
        {
            // Only token gains are shown; hard currency changes and zero or negative token diffs
            // leave the label unchanged.
            if (tokenDiff > 0)
            {
                _resurrectionTokens.text = tokenDiff.ToString();
                _tokenAnimator.SetTrigger("OnKill");
            }
        }
    }
}
