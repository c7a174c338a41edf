/*
 * Popup that shows EULA text supplied by a listener. Create instantiates the prefab, stores the
 * URL and returns a promise that this class resolves only with Accept. Start launches a loading
 * coroutine that raises Requested, then waits according to the repeater, until text arrives or the
 * repeater finishes. When the repeater finishes, the popup switches to the timed-out state and
 * raises TimedOut. SetContents stops the coroutine and shows the text. SetState keeps exactly one
 * of the loading, refresh and contents groups active.
 */
using System;
using System.Collections;
using UnityEngine;
using GameUI;
using RSG;
using Scripts.Utils;
using WWR.UI.Components;

namespace View.Eula
{
    public class EulaContentsPopup : WindowView
    {
        const string PrefabPath = "UI/Popups/Eula/EulaContentsPopup";

        public event Action Requested;
        public event Action TimedOut;

        public string Url { get; private set; }

        [SerializeField] private PooledScrollableText _text;
        [SerializeField] private GameObject _loadingGroup;
        [SerializeField] private GameObject _refreshGroup;
        [SerializeField] private GameObject _contentsGroup;

        enum State
        {
            Loading,
            TimedOut,
            Ready
        }

        State _state;

        readonly Promise<EulaUserAction> _promise = new Promise<EulaUserAction>();
        /// <summary>
        /// Timeout steps for the retry loop: 1, 2, 4 and 8 seconds.
        /// </summary>
        readonly Game.Repeater _repeater = new Game.Repeater(new[] {1f, 2f, 4f, 8f});

        public static IPromise<EulaUserAction> Create(string manifestUrl)
        {
            var popup = UIUtils.InstantinateElement(PrefabPath).GetComponent<EulaContentsPopup>();
            popup.Url = manifestUrl;
            return popup._promise;
        }

        public override void Start()
        {
            base.Start();
            Refresh();
        }

        public void AcceptEula()
        {
            // Resolves the promise before closing the window.
            _promise.Resolve(EulaUserAction.Accept);
            Close();
        }

        public void Refresh()
        {
            StartCoroutine(StartLoading());
        }
        
        public void SetContents(string text)
        {
            // Stopping coroutines ends the retry loop, so TimedOut is not raised after contents
            // have arrived.
            StopAllCoroutines();
            SetState(State.Ready);
            _text.SetText(text);
        }

        IEnumerator StartLoading()
        {
            SetState(State.Loading);
            // Resetting lets a later Refresh go through the full timeout sequence again.
            _repeater.Reset();
            // Each pass asks for the document again, then waits for the next timeout step.
            while (!_repeater.Finished && _state == State.Loading)
            {
                Requested.SafeInvoke();
                yield return new WaitForSeconds(_repeater.NextTimeout());
            }
            SetState(State.TimedOut);
            TimedOut.SafeInvoke();
        }

        void SetState(State state)
        {
            _state = state;
            _loadingGroup.SetActive(state == State.Loading);
            _refreshGroup.SetActive(state == State.TimedOut);
            _contentsGroup.SetActive(state == State.Ready);
        }
    }
}
