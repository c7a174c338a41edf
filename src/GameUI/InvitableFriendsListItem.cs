/*
 * Shows one side of an invitable-friends row: the friend's name, their avatar, a selection toggle
 * and an indicator icon. The owning row calls `Replicate` each time it is reused. That call hides
 * the item, moves the toggle callback from the old row data to the new one, and shows the item
 * again only when a friend fills this side. Avatar downloads are coroutines on this component:
 * they are stopped when it is disabled, and a request made while it is inactive waits until
 * `OnEnable`.
 */
namespace GameUI
{
    using System;
    using Game.Core;
    using UnityEngine;
    using UnityEngine.UI;

    public class InvitableFriendsListItem : MonoBehaviour 
    {
        [SerializeField] private Text _name;
        [SerializeField] private RawImage _avatar;
        [SerializeField] private Image _avatarEmpty;
        [SerializeField] private ChangeIconById _indicator;
        [SerializeField] private Toggle _toggle;
        [SerializeField] private Image _replace;
        [SerializeField] private CanvasGroup _canvasGroup;

        /// <summary>
        /// Holds at most the callback of the current row data, because `Replicate` removes the old
        /// one before adding the new one.
        /// </summary>
        private Action<InvitableFriendsListItem, bool> _onValueChanged;
        private Coroutine _avatarCoroutine;
        /// <summary>
        /// Set when an avatar load is asked for while the object is inactive in the hierarchy,
        /// because a coroutine cannot start there.
        /// </summary>
        private bool _loadAvatarOnEnabled;

        public FacebookUserInfo Friend { get; private set; }

        public Texture AvatarTexture { get { return _avatar.texture; } }

        protected void OnDisable()
        {
            StopAvatarLoad();
        }

        protected void OnEnable()
        {
            if (_loadAvatarOnEnabled){
                _loadAvatarOnEnabled = false;
                StartAvatarLoad();
            }
        }

        public void Replicate(InvitableFriendsListRow.ItemData oldData, InvitableFriendsListRow.ItemData data, bool left)
        {
            // The item starts hidden. It becomes visible only if the new data has a friend for
            // this side.
            gameObject.SetActive(false);

            Friend = null;
            _toggle.group = null;
            _name.text = string.Empty;

            if (oldData != null){
                // Unsubscribing the previous data's callback keeps one toggle change from reaching
                // a handler more than once.
                _onValueChanged -= oldData.OnToggleValueChangedEvent;
            }

            if (data != null)
            {
                Friend = left ? data.LeftFriend : data.RightFriend;
                if (Friend != null)
                {
                    _toggle.group = data.Group;
                    _name.text = Friend.Name;
                    // A friend who is already in the dream squad gets the replace marker and is
                    // drawn at half opacity.
                    var isReplaceable = !MenuContext.DreamSquadService.IsNotInDreamSquad(Friend);
                    _replace.gameObject.SetActive(isReplaceable);
                    _canvasGroup.alpha = isReplaceable ? 0.5F : 1F;
                    _onValueChanged += data.OnToggleValueChangedEvent;
                    // The object is activated before `StartAvatarLoad`, which checks
                    // `activeInHierarchy` and otherwise defers the download.
                    gameObject.SetActive(true);

                    StartAvatarLoad();
                }
            }
        }

        private void StopAvatarLoad()
        {
            if (_avatarCoroutine != null){
                StopCoroutine(_avatarCoroutine);
                _avatarCoroutine = null;
            }
        }

        private void StartAvatarLoad()
        {
            // Any earlier download is stopped first, so a late result cannot overwrite the avatar
            // of the friend now shown.
            StopAvatarLoad();

            // A missing friend or an empty avatar URL starts no download.
            if (Friend != null && !string.IsNullOrEmpty(Friend.AvatarUrl))
            {
                if (gameObject.activeInHierarchy){
                    _avatarCoroutine = StartCoroutine(UIUtils.DownloadImageCoroutine(Friend.AvatarUrl, OnAvatarUpdated));
                }else{
                    _loadAvatarOnEnabled = true;
                }
            }
        }

        private void OnAvatarUpdated(Texture texture)
        {
            if (texture != null)
            {
                _avatar.gameObject.SetActive(true);
                _avatarEmpty.gameObject.SetActive(false);
                _avatar.texture = texture;
            }
            else
            {
                // A failed download shows the empty-avatar placeholder.
                _avatar.gameObject.SetActive(false);
                _avatarEmpty.gameObject.SetActive(true);
            }
        }

        public void OnToogleValueChanged(bool state)
        {
            // Reads the toggle's current state instead of the `state` argument, then updates the
            // indicator icon and reports this item to the row callback.
            bool on = _toggle.isOn;
            ChangeIconById.Change(on ? "enabled" : "disabled", _indicator.gameObject);
            if (_onValueChanged != null){
                _onValueChanged(this, on);
            }
        }
    }
}
