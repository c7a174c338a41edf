/*
 * Builds a player row for UI lists. The data class carries the row's source record (a friend, a
 * clan member or a player from the last battle), the player id and a click callback, and the
 * element exposes them through read-only properties. The element keeps its own typed reference and
 * mirrors it into the base list element's data, so both refer to the same object. Subclasses
 * override the empty hooks.
 */
using BattleMechs.Client.Api.V1.Players;
using Game.Localization;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

public class BasePlayerListElementData : GameUI.BaseListElementData
{
    public SocialFriendInfo Friend;
    public ClanPlayerProfileWrapper ClanPlayerProfileWrapperData;
    public PlayerFromLastBattle PlayerFromLastBattleData;
    public string PlayerId;
    public System.Action<BasePlayerListElement> OnRowClick;
}

public class BasePlayerListElement : GameUI.BaseListElement
{
    [SerializeField] private Image _background;
    
    private BasePlayerListElementData _elementData;

    public BasePlayerListElement()
    {
        ElementData = new BasePlayerListElementData();
    }

    public BasePlayerListElementData ElementData
    {
        get => _elementData;

        set
        {
            _elementData = value;
            // Passing the same instance to the base keeps both views in step; without it the base
            // would still hold the previous data object.
            base.ElementData = _elementData;
        }
    }

    public System.Action<BasePlayerListElement> OnRowClick
    {
        get => ElementData.OnRowClick;
        // Writes into the current data object, so a later ElementData assignment drops this
        // callback.
        set => ElementData.OnRowClick = value;
    }

    public ClanPlayerProfileWrapper ClanPlayerProfileWrapperData => ElementData.ClanPlayerProfileWrapperData;
    public SocialFriendInfo FriendData => ElementData.Friend;
    public PlayerFromLastBattle PlayerFromLastBattleData => ElementData.PlayerFromLastBattleData;
    public string PlayerId => ElementData.PlayerId;

    public virtual void AddedAsComponent()
    {
    }

    public virtual void RefreshState()
    {
    }

    public virtual void OnAddPlayerClick()
    {
        OnRowClick.SafeInvoke(this);
    }

    protected override void Awake()
    {
        base.Awake();
        // Replaces the object made in the constructor, so anything stored in ElementData before
        // Awake is lost.
        ElementData = new BasePlayerListElementData();
    }

    public void PointerUp()
    {
        OnPointerUp.SafeInvoke();
    }

    public void PointerDown()
    {
        OnPointerDown.SafeInvoke();
    }

    public override void SetTransparency(bool odd)
    {
        // Only alpha changes: 0.3 for odd rows, 0.5 for even ones, keeping the image's RGB.
        _background.color = new Color(_background.color.r, _background.color.g, _background.color.b, odd ? 0.3f : 0.5f);
        base.SetTransparency(odd);
    }
}
