/*
 * Battle view that lists the local player's active buffs, built from a template row under a scroll
 * content. It creates its presenter on Awake and routes both the cancel button and the back action
 * through OnCancelClickEvent.
 */
using System;
using BattleMechs.Client.Message.Buff;
using UnityEngine;

namespace GameUI
{
    public class ActiveBuffsView : BattleView, IActiveBuffsView
    {
        [SerializeField] private RectTransform _scrollContent;
        [SerializeField] private GameObject _initial;
        
        public event EventHandler OnCancelClickEvent;
        
        private IBattlePresenter _presenter;

        private void Awake()
        {
            _presenter = new ActiveBuffsPresenter(this);
            _presenter.Init();
        }

        public void OnCancelButtonClick()
        {
            if (OnCancelClickEvent != null) OnCancelClickEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// The template is cloned once per buff and then hidden. Rows from an earlier call are
        /// removed first, so each call shows only the current set of rows.
        /// </summary>
        public void FillList(ClientBuffInfo[] buffs)
        {
            // Null leaves the current rows untouched; an empty array clears them.
            if(buffs == null)
                return;

            // Walks backwards by index and skips the template so it can still be cloned below.
            for (var c = _scrollContent.childCount - 1; c >= 0; c--)
            {
                var child = _scrollContent.GetChild(c).gameObject;
                if (child != _initial) Destroy(child);
            }

            for (var i = 0; i < buffs.Length; i++)
            {
                // worldPositionStays is false, so each clone keeps its local layout under the
                // content.
                var item = Instantiate(_initial, _scrollContent, false);
                item.name = "item-" + i;
                item.SetActive(true);
                var comp = item.GetComponent<ActiveBuffsListElement>();
                if (comp != null)
                {
                    comp.Setup(buffs[i]);
                }
                else
                {
                    // Clones without an ActiveBuffsListElement are removed instead of being left
                    // blank.
                    Destroy(item);
                }
            }
            _initial.SetActive(false);
        }

        /// <summary>
        /// Back acts like cancel, which the presenter answers by hiding the view.
        /// </summary>
        public override void HandleBackClick()
        {
            OnCancelButtonClick();
        }
    }
}
