/*
 * Shows the reward that an inviting friend sent: the inviter's name and level, a rendered mech,
 * and optionally their Facebook name and avatar. `Setup` marks the mail message as processed.
 * `Close` marks it read and drops it, while a destroy without `Close` turns the processed flag
 * back off. The mech is drawn into a `RenderTexture` that is created on the first `OnShow`,
 * redrawn on each show and released in `OnDestroy`.
 */
namespace GameUI
{
    using System;
    using Game.Core;
    using Game.Mail;
    using UnityEngine;
    using UnityEngine.UI;

    public class FbFriendGiftPopup : Window 
    {
        [SerializeField] private Text _name;
        [SerializeField] private Text _fbName;
        [SerializeField] private RawImage _mechImage;
        [SerializeField] private RawImage _avatarImage;
        [SerializeField] private Image _avatarEmpty;
        [SerializeField] private Text _mechTitle;
        [SerializeField] private Text _mechLvl;
        [SerializeField] private Text _userLvl;

        /// <summary>
        /// Built once in `Setup` from the message's mech type and level, and rendered again on each
        /// show.
        /// </summary>
        private MechFullInfo _mech;
        private InvitedRewardMessage _message;
        /// <summary>
        /// Owned by this popup: it is created in `SetMechImage` and freed only in `OnDestroy`.
        /// </summary>
        private RenderTexture _renderTexture;

        public static FbFriendGiftPopup Create(InvitedRewardMessage message)
        {
            FbFriendGiftPopup window = UIUtils.InstantinateElement("UI/Popups/FBFriendGiftPopup").GetComponent<FbFriendGiftPopup>();
            window.Setup(message);
            return window;        
        }

        public override void OnShow()
        {
            base.OnShow();
            SetMechImage();
        }

        public override void Close()
        {
            // Setting `_message` to null afterwards stops `OnDestroy` from resetting the processed
            // flag on a message that has already been read.
            if (_message != null){
                MailMessenger.MarkMessageAsRead(_message);
                _message = null;
            }
            base.Close();
        }

        public override void OnDestroy() 
        {
            if (_message != null){
                MailMessenger.MarkMessageIsProcessed(_message, false);
            }
            if (_renderTexture != null){
                // The image is detached from the texture before the texture is released and
                // destroyed.
                _mechImage.texture = null;
                _renderTexture.Release();
                Destroy(_renderTexture);
                _renderTexture = null;
            }
            base.OnDestroy();
        }

        private void Setup(InvitedRewardMessage message)
        {
            _message = message;
            // The message counts as processed from the moment the popup is built, not when it is
            // shown.
            MailMessenger.MarkMessageIsProcessed(message, true);

            _name.text = _message.InviterName;
            _userLvl.text = Convert.ToString(_message.InviterLvl);

            _mech = new MechFullInfo(message.MechTypeId, message.MechLvl, 1, string.Empty);
            _mechTitle.text = _mech.Name;
            _mechLvl.text = Convert.ToString(_mech.DisplayLevel);

            SetUserFbInfo();
        }

        private void SetMechImage()
        {
            // The texture size is the image rect in canvas pixels, rounded up. For example, a
            // 200×150 rect at scale factor 1.5 gives a 300×225 texture with a 16-bit depth buffer.
            if(_renderTexture == null){
                RectTransform rt = _mechImage.rectTransform;
                float scale = _mechImage.canvas.scaleFactor;
                Rect rect = rt.rect;
                _renderTexture = new RenderTexture(Mathf.CeilToInt(rect.width*scale), Mathf.CeilToInt(rect.height*scale), 16);
            }

            _mechImage.texture = _renderTexture;
            _mechImage.gameObject.SetActive(true);
            // A fully transparent clear color, so only the mech shows over the popup background.
            var clearColor = new Color(0, 0, 0, 0);
            CaptureEnvironment.RenderMech(_mech, null, _renderTexture, clearColor, null, false);
        }

        private void SetUserFbInfo()
        {
            // With no Facebook id there is nothing to look up, so the Facebook name is hidden and
            // the avatar keeps its prefab state.
            if (string.IsNullOrEmpty(_message.InviterFbId))
            {
                _fbName.gameObject.SetActive(false);   
                return;
            }

            MenuContext.FacebookViralService.RequestFbInfoById(_message.InviterFbId, info =>
            {
                // A reply with an empty name leaves the name and avatar widgets unchanged.
                if (string.IsNullOrEmpty(info.Name)) return;
            
                _fbName.gameObject.SetActive(true);
                _fbName.text = info.Name;
                // The download runs on the application-wide coroutine runner instead of on this
                // component. If no texture comes back, the empty-avatar image stays.
                ApplicationContext.CoroutineRunner.Start(UIUtils.DownloadImageCoroutine(info.AvatarUrl, texture =>
                {
                    if (texture != null)
                    {
                        _avatarImage.gameObject.SetActive(true);
                        _avatarEmpty.gameObject.SetActive(false);
                        _avatarImage.texture = texture;
                    }
                }));
            }, () =>
            {
                // The lookup failed, so the name is hidden and the empty-avatar placeholder is
                // shown.
                _fbName.gameObject.SetActive(false);
                _avatarImage.gameObject.SetActive(false);
                _avatarEmpty.gameObject.SetActive(true);
            });
        }
    }
}
