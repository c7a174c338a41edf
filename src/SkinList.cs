/*
 * Scrollable list of the skins for one mech. Create stores the edited mech, parents the list,
 * resolves the origin mech and fills the rows. Skin mail keeps the rows current: a purchase or
 * equip reloads both mechs and refreshes every row, and any skin message moves the selection
 * highlight.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Game.Resource;
using Game.Skin;
using GameUI;
using UnityEngine;
using UnityEngine.UI;

public class SkinList : BaseUIScreenPart, IMailSubscriber<SkinMailMessage>
{
	[SerializeField]
	private RectTransform _content;

	[SerializeField]
	private ScrollRect _scrollRect;

	[SerializeField]
	private GameObject _scrollbar;

	[SerializeField]
	private GameObject _topArrow;

	[SerializeField]
	private GameObject _bottomArrow;

	/// <summary>
	/// Edited mech, shared with the rows; a row click writes its skin into it.
	/// </summary>
	private MechFullInfo _mech;
	/// <summary>
	/// The owned or shop copy that rows use for the equipped and bought states.
	/// </summary>
	private MechFullInfo _originMech;

	private const string PrefabPath = "UI/ListElements/SkinList";

	public static SkinList Create(MechFullInfo mech, RectTransform parent)
	{
		var skinList = UIUtils.InstantinateElement(PrefabPath).GetComponent<SkinList>();
		skinList._mech = mech;
		skinList.SetParent(parent);
		skinList.UpdateOriginMech();
		skinList.FillList();
		return skinList;
	}

	public void SetParent(RectTransform transform)
	{
		gameObject.transform.SetParent(transform, false);
	}

	private List<SkinListElement> _items = new List<SkinListElement>();

    /// <summary>
    /// Prefers the garage copy with the same id, then the first shop mech of the same type; null
    /// when neither exists.
    /// </summary>
    private void UpdateOriginMech()
	{
		if (Player.garage.GetMechInfoById(_mech.Id) != null)
			_originMech = Player.garage.GetMechInfoById(_mech.Id);
		else _originMech = ShopMechsService.GetShopMechs().Find(mech => mech.TypeId.Equals(_mech.TypeId));
	}

	public void FillList()
	{
		_items.Clear();
		List<SkinTypeMessage> skins = SkinAdapter.GetSkins(_mech.TypeId);
		foreach (SkinTypeMessage skin in skins)
		{
			// A skin is kept when it is in the shop, is the mech's current skin, or is among its
			// acquired skins. A kept skin with no resource index is then skipped.
			if (!skin.inShop &&
			    !_mech.SkinId.Equals(AbstractFullInfo.FullSkinId(_mech.TypeId, skin.id)))
			{
				if (_mech.AcquiredSkins == null || _mech.AcquiredSkins.Find(s => s.Equals(skin.id)) == null)
				{
					continue;
				}
			}

			var index = ResourceProvider<ISkin>.instance.GetIndex(AbstractFullInfo.FullSkinId(_mech.TypeId, skin.id));
			if (index == -1)
			{
				continue;
			}

			var skinListElement = SkinListElement.Create(_mech, _originMech, skin, _content);
			_items.Add(skinListElement);
		}
		// Forces layout so the content height includes the new rows before the comparison; e.g.
		// content 300 high in a 400-high viewport switches to compact mode.
		Canvas.ForceUpdateCanvases();
		if (_content.rect.height <= _scrollRect.GetComponent<RectTransform>().rect.height)
		{
			SetModeCompact();
		}
	}

	public void RefreshList()
	{
		foreach (var listElement in _items)
		{
			listElement.UpdateInfo(_mech, _originMech);
		}
	}

	protected override void Start()
	{
		MailMessenger.Subscribe<SkinMailMessage>(this);
		base.Start();
	}

	protected override void OnDestroy()
	{
		_items.Clear();
		MailMessenger.Unsubscribe<SkinMailMessage>(this);
		base.OnDestroy();
	}

	public void MailReceived(SkinMailMessage message)
	{
		if (message is SkinBoughtMailMessage || message is SkinEquipedMailMessage)
		{
			_mech = MenuContext.CoreGameUI.MechListSelectedMech;
			UpdateOriginMech();
			RefreshList();
		}

		// Runs for every skin message, including the selections that rows post themselves, and
		// compares bare skin ids.
		foreach (var listElement in _items)
		{
			listElement.Selected =
				message.SkinItem.Skin.id.Equals(((SkinTypeMessage)listElement.Skin).id);
		}
	}

	public void MoveTo(float value)
	{
		_content.anchoredPosition += new Vector2(0, value);
	}

	private void SetModeCompact()
	{
		_scrollRect.enabled = false;
		_scrollbar.SetActive(false);
		_topArrow.SetActive(false);
		_bottomArrow.SetActive(false);
	}

	public void OnScrollPositionChanged(Vector2 pos)
	{
		// At y 0.95 only the bottom arrow shows, at 0.05 only the top, and in between both show.
		_topArrow.SetActive(pos.y < 0.9f);
		_bottomArrow.SetActive(pos.y > 0.1f);
	}
}
