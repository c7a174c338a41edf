/*
 * Friend row with three display states. The base state shows the invite button, while wait and
 * ready hide it and show a localized status text. SetValues stores the id and nickname. A click on
 * invite passes this row to the registered callback.
 */
namespace GameUI
{
    using System;
    using Game.Core;
    using Game.Localization;
    using UnityEngine;
    using UnityEngine.UI;

    public class FriendListElement : BaseListElement
    {
        public Text nickNameText;
        public Text statusText;
        public Button inviteButton;

        public Action<FriendListElement> onInviteButtonClicked;

        private string _id;

        public string id
        {
            get { return _id; }
        }

        protected override void OnDestroy()
        {
            // Dropping the callback releases the listener's reference when the row is destroyed.
            onInviteButtonClicked = null;
            base.OnDestroy();
        }

        public void OnInviteButtonClicked()
        {
            // With no listener registered, the click does nothing.
            if (onInviteButtonClicked != null)
            {
                onInviteButtonClicked(this);
            }
        }

        public void SetValues(string id, string nickName)
        {
            _id = id;
            nickNameText.text = nickName;
        }

        public void SetToBaseState()
        {
            inviteButton.gameObject.SetActive(true);
            statusText.gameObject.SetActive(false);
        }

        public void SetToWaitState()
        {
            inviteButton.gameObject.SetActive(false);
            statusText.gameObject.SetActive(true);
            statusText.text = Localization.GetText("waiting...", true);
        }

        public void SetToReadyState()
        {
            inviteButton.gameObject.SetActive(false);
            statusText.gameObject.SetActive(true);
            statusText.text = Localization.GetText("Ready", true);
        }
    }
}
