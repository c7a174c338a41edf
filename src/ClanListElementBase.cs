/*
 * Base for all clan list rows. Row state lives in a ClanListElementData kept in the inherited
 * ElementData, and each property here reads or writes through that object. Each Set overload
 * stores one kind of content with a type and click callback, then calls RefreshField, which
 * subclasses override to draw. Replicate copies state from another element or data object and then
 * redraws.
 */
using System;
using BattleMechs.Client.Api.V1.Players;
using GameUI;
using UnityEngine;
using UnityEngine.UI;

public class ClanListElementBase : BaseListElement
{
    /// <summary>
    /// First child of the row, found in Awake; HideContent deactivates each child of it.
    /// </summary>
    protected Transform _container;

    [SerializeField]
    protected Text NameLabel;
    [SerializeField]
    protected Image ScoreIcon;
    [SerializeField]
    protected Text ScoreLabel;
    [SerializeField]
    protected Image BlueArrow;

    public ClanListElementBase()
    {
        ClanElementData = new ClanListElementData();
    } 

    public ClanListElementData ClanElementData 
    { 
        // The as cast yields null when ElementData holds some other BaseListElementData type.
        get { return ElementData as ClanListElementData; }
        private set { }
    }

    public Action<ClanListElementBase> OnRowClick 
    {
        get { return ClanElementData.OnRowClick; }
        set { ClanElementData.OnRowClick = value; }
    }

    public ClanProfileWrapper ClanData
    { 
        get { return ClanElementData.ClanData; }
        private set { ClanElementData.ClanData = value; }
    }

    public ClanInviteRequestUnified InviteRequest 
    { 
        get { return ClanElementData.InviteRequest; }
        private set { ClanElementData.InviteRequest = value; }
    }

    public ClanPlayerProfileWrapper ClanPlayerProfileWrapperData 
    { 
        get { return ClanElementData.ClanPlayerProfileWrapperData; }
        private set { ClanElementData.ClanPlayerProfileWrapperData = value; }
    }

    public ClanListElementType ElementType
    { 
        get { return ClanElementData.ElementType; }
        private set { ClanElementData.ElementType = value; }
    }

    public string Title
    {
        get { return ClanElementData.Title; }
        private set { ClanElementData.Title = value; }
    }

    public void Set(ClanProfileWrapper clanData, ClanListElementType type , Action<ClanListElementBase> onRowClick = null)
    {
        ClanData = clanData;
        ElementType = type;
        OnRowClick = onRowClick;
        RefreshField();
    }

    public void Set(ClanPlayerProfileWrapper clanPlayerProfileWrapperData, ClanListElementType type, Action<ClanListElementBase> onRowClick = null)
    {
        ClanPlayerProfileWrapperData = clanPlayerProfileWrapperData;
        ElementType = type;
        OnRowClick = onRowClick;
        RefreshField();
    }

    public void Set(ClanInviteRequestUnified inviteRequest, ClanListElementType type, Action<ClanListElementBase> onRowClick = null)
    {
        InviteRequest = inviteRequest;
        // ClanData takes ClanTarget too, which is null for entries built from
        // ClanRequestsOfMembership or InviteToClan.
        ClanData = inviteRequest.ClanTarget;
        ElementType = type;
        OnRowClick = onRowClick;
        RefreshField();
    }

    public void Set(string title, ClanListElementType type, Action<ClanListElementBase> onRowClick = null)
    {
        Title = title;
        ElementType = type;
        OnRowClick = onRowClick;
        RefreshField();
    }

    /// <summary>
    /// If the source is not a ClanListElementBase, the first cast throws before anything is
    /// assigned, so the exception is swallowed and this row keeps its state without redrawing.
    /// </summary>
    public override void Replicate(BaseListElement replicantFather)
    {
        try
        {
            Title = ((ClanListElementBase)replicantFather).Title;
            InviteRequest = ((ClanListElementBase)replicantFather).InviteRequest;
            ClanPlayerProfileWrapperData = ((ClanListElementBase)replicantFather).ClanPlayerProfileWrapperData;
            ClanData = ((ClanListElementBase)replicantFather).ClanData;
            ElementType = ((ClanListElementBase)replicantFather).ElementType;
            OnRowClick = ((ClanListElementBase)replicantFather).OnRowClick;
            RefreshField();
        }
        catch (InvalidCastException)
        {
            // ignored
        }
    }

    /// <summary>
    /// The base class takes the new data first, then RefreshField redraws so the visible row
    /// matches it.
    /// </summary>
    public override void Replicate(BaseListElementData replicantData)
    {
        base.Replicate(replicantData);
        RefreshField();
    }

    /// <summary>
    /// Hands this row to the stored callback; without one, the click does nothing.
    /// </summary>
    public virtual void OnHeaderClick()
    {
        if (OnRowClick!=null)
            OnRowClick(this);
    }

    public void AddedAsComponent()
    {
        RefreshField();
    }

    protected override void Awake()
    {
        base.Awake();
        _container = transform.GetChild(0);
        // Once Unity wakes the row it gets a fresh, empty data object of the clan type.
        ElementData = new ClanListElementData();
    }

    public void PointerUp()
    {
        if (OnPointerUp!=null)
            OnPointerUp();
    }

    public void PointerDown()
    {
        if (OnPointerDown!=null)
            OnPointerDown();
    }
    protected virtual void RefreshField() { }

    protected virtual void HideContent()
    {
        // Before Awake the container is unset, so nothing is hidden.
        if (_container == null)
            return;

        for (int i = 0; i < _container.childCount; i++)
        {
            _container.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only alpha changes, keeping the Image's RGB: 0.3 for odd rows, 0.5 for even ones. A row
    /// without an Image also skips the base call.
    /// </summary>
    public override void SetTransparency(bool odd)
    {
        var image = GetComponent<Image>();
        if (image == null)
        {
            return;
        }

        image.color = new Color(image.color.r, image.color.g, image.color.b, odd ? 0.3f : 0.5f);
        base.SetTransparency(odd);
    }
}
