/*
 * Builds one row of the referrals list, either from a server referral record or from an inviter
 * reward mail message. Both paths fill in the name, level, reward and registration date, alternate
 * the background color by index, and then look up the Facebook name and avatar. Only rows built
 * from a referral record respond to clicks: one on the same store opens the player's profile, and
 * any other opens the platform popup.
 */
using Game.Core;
using Game.Mail;
using GameUI;
using UnityEngine;
using UnityEngine.UI;

public class ReferralListItem : MonoBehaviour
{
    [SerializeField] private Text _name;
    [SerializeField] private Text _fbName;
    [SerializeField] private Text _level;
    [SerializeField] private Text _reward;
    [SerializeField] private Text _date;
    [SerializeField] private RawImage _avatar;
    [SerializeField] private Image _emptyAvatar;
    [SerializeField] private Image _background;
    [SerializeField] private Color _colorEven;
    [SerializeField] private Color _colorOdd;
    [SerializeField] private ChangeIconById _platformIcon;
    [SerializeField] private Image _infoIcon;
    [SerializeField] private CanvasGroup _playerInfoPanel; 
    
    private BattleMechs.Client.Message.Referral _referral;
    private InviterRewardMailMessage _message;
    private int _index;

    private const string ItemPrefabPath = "UI/ListElements/ReferralListElement";
    private const string ReferralClanSource = "Referrals";
    /// <summary>
    /// Full opacity when the referral is on the player's store, and half opacity when it is on
    /// another.
    /// </summary>
    private const float SimilarPlatformsAlpha = 1f;
    private const float DifferentPlatformsAlpha = 0.5f;

    public static ReferralListItem Create(BattleMechs.Client.Message.Referral referral, int index)
    {
        var listElement = UIUtils.InstantinateElement(ItemPrefabPath).GetComponent<ReferralListItem>();
        listElement._index = index;
        listElement.SetupReferralInfo(referral);
        return listElement;
    }

    public static ReferralListItem Create(InviterRewardMailMessage message, int index)
    {
        var listElement = UIUtils.InstantinateElement(ItemPrefabPath).GetComponent<ReferralListItem>();
        listElement._index = index;
        listElement.SetupMessageInfo(message);
        return listElement;
    }

    public void SetParent(Transform transform)
    {
        // `false` keeps the element's local layout inside the list.
        gameObject.transform.SetParent(transform, false);
    }

    public void OnItemClick()
    {
        // Rows built from mail messages have no `_referral`, so clicking them does nothing.
        if (_referral == null || _referral.Invitee == null) return;

        // Compares the referral's store with the player's own store name to decide between opening
        // the profile and showing the platform popup.
        if (string.Equals(MenuContext.DreamSquadService.MyStoreName(), _referral.Store))
        {
            var player = new ClanPlayerProfileWrapper(_referral.Invitee);
            ClanPlayerBasePopup.Create(player, ReferralClanSource);
        }
        else
        {
            FacebookPlatformPopup.Create();
        }
    }

    private void SetupReferralInfo(BattleMechs.Client.Message.Referral referral)
    {
        _referral = referral; 
        // Even indexes get `_colorEven` and odd indexes get `_colorOdd`, so 0, 1, 2 alternate
        // even, odd, even.
        _background.color = _index % 2 == 0 ? _colorEven : _colorOdd;
        // An empty name falls back to "Pilot".
        _name.text = string.IsNullOrEmpty(_referral.Invitee.Name) ? "Pilot" : _referral.Invitee.Name;
        _level.text = System.Convert.ToString(_referral.Invitee.Level);
        _reward.text = System.Convert.ToString(_referral.Influence); 
        // `RegisterTime` is in milliseconds since the Unix epoch, so 86,400,000 gives 2 Jan 1970
        // UTC. A value of 0 or less leaves the date text as the prefab sets it.
        if (_referral.RegisterTime > 0)
        {
            System.DateTime dtDateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            dtDateTime = dtDateTime.AddMilliseconds(_referral.RegisterTime);  
            // The format follows the current culture's short date pattern.
            _date.text = dtDateTime.ToShortDateString();
        }
        if (!string.IsNullOrEmpty(_referral.Store))
        {
            string currentStoreName = MenuContext.DreamSquadService.MyStoreName();
            bool isMyStore = string.Equals(currentStoreName, _referral.Store);
            // The info icon appears only for the player's own store, matching the rows that
            // `OnItemClick` can open.
            _infoIcon.gameObject.SetActive(isMyStore);
            ChangeIconById.Change(_referral.Store, _platformIcon.gameObject);
            _playerInfoPanel.alpha = isMyStore ? SimilarPlatformsAlpha : DifferentPlatformsAlpha;
            _platformIcon.gameObject.SetActive(true);
        } 
        
        SetUserFbInfo(_referral.SocialId);
    }

    private void SetupMessageInfo(InviterRewardMailMessage message)
    {
        _message = message;
        _background.color = _index % 2 == 0 ? _colorEven : _colorOdd;
        _name.text = string.IsNullOrEmpty(_message.Name) ? "Pilot" : _message.Name;
        _level.text = System.Convert.ToString(_message.Level);
        _reward.text = System.Convert.ToString(_message.Reward); 
        if (_message.Registered > 0)
        {
            System.DateTime dtDateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            dtDateTime = dtDateTime.AddMilliseconds(_message.Registered);  
            _date.text = dtDateTime.ToShortDateString();
        }
        // Message rows show the platform icon but always hide the info icon, because they cannot
        // be clicked through.
        if (!string.IsNullOrEmpty(message.Platform))
        {
            ChangeIconById.Change(message.Platform, _platformIcon.gameObject);
            _platformIcon.gameObject.SetActive(true);
            _infoIcon.gameObject.SetActive(false);
        }

        SetUserFbInfo(_message.FbId);
    }

    private void SetUserFbInfo(string fbId)
    {
        // No Facebook id means no lookup, so the Facebook name is hidden.
        if (string.IsNullOrEmpty(fbId))
        {
            _fbName.gameObject.SetActive(false);   
            return;
        }
        
        MenuContext.FacebookViralService.RequestFbInfoById(fbId, info =>
        {
            // An empty name in the reply leaves the name and avatar as they are.
            if (string.IsNullOrEmpty(info.Name)) return;
            
            _fbName.gameObject.SetActive(true);
            _fbName.text = info.Name;
            ApplicationContext.CoroutineRunner.Start(UIUtils.DownloadImageCoroutine(info.AvatarUrl, texture =>
            {
                // A failed download keeps the empty-avatar placeholder.
                if (texture != null)
                {
                    _avatar.gameObject.SetActive(true);
                    _emptyAvatar.gameObject.SetActive(false);
                    _avatar.texture = texture;
                }
            }));
        }, () =>
        {
            // The lookup failed, so the name is hidden and the empty-avatar placeholder is shown.
            _fbName.gameObject.SetActive(false);
            _avatar.gameObject.SetActive(false);
            _emptyAvatar.gameObject.SetActive(true);
        });
    }
}
