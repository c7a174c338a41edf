/*
 * One row of the skin list. Create stores the skin and both mechs, then FillInfo loads the title
 * and icon from the skin prefab before UpdateInfo sets the state. The origin mech decides the
 * state: its current skin is EQUIPED, its acquired list is BOUGTH, and anything else is SALE with
 * a price. The edited mech decides selection, and a selected row announces itself with a
 * SkinSelectedMailMessage.
 */
using System;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Game.Resource;
using Game.Skin;
using GameUI;
using UnityEngine;
using UnityEngine.UI;

public class SkinListElement : MonoBehaviour
{
	public SkinTypeMessage Skin { get; private set; }

	public SkinState State { get; private set; }

	[SerializeField]
	private Text _title;

	[SerializeField]
	private GameObject _equipedPanel;

	[SerializeField]
	private GameObject _salePanel;

	[SerializeField]
	private GameObject _boughtPanel;

	[SerializeField]
	private GameObject _icnSilver;

	[SerializeField]
	private GameObject _icnGold;

	[SerializeField]
	private GameObject _icnWP;

	[SerializeField]
	private Text _price;

	[SerializeField]
	private GameObject _selectedFrame;

	[SerializeField]
	private RawImage _icon;

	private MechFullInfo _mech;
	private MechFullInfo _originMech;
	private bool _selected;

	private const string PrefabPath = "UI/ListElements/SkinListElement";

	public static SkinListElement Create(MechFullInfo mech, MechFullInfo originMech, SkinTypeMessage skin, RectTransform parent)
	{
		var skinListElement = UIUtils.InstantinateElement(PrefabPath).GetComponent<SkinListElement>();
		skinListElement.Skin = skin;
		skinListElement._mech = mech;
		skinListElement._originMech = originMech;
		skinListElement.SetParent(parent);
		skinListElement.FillInfo();
		return skinListElement;
	}

	public void SetParent(RectTransform rectTransform)
	{
		gameObject.transform.SetParent(rectTransform, false);
	}

	/// <summary>
	/// Writes this skin's id into the edited mech, the same instance the list holds, then
	/// highlights and announces the row.
	/// </summary>
	public void OnItemClick()
	{
		_mech.SkinId = Skin.id;
		Selected = true;
		MailMessenger.AddMessageToInbox(new SkinSelectedMailMessage(this));
	}

	private void FillInfo()
	{
		var skin =
			ResourceProvider<ISkin>.instance.GetPrefabObject(AbstractFullInfo.FullSkinId(_mech.TypeId, Skin.id));
		if (skin != null)
		{
			var skinDescription = Game.Common.Iface.FindIface<ISkin>(skin as GameObject);
			// Title and icon are set only when the prefab has an ISkin with a locKey; otherwise
			// the prefab's own text and texture stay.
			if (skinDescription != null && !string.IsNullOrEmpty(skinDescription.locKey))
			{
				_title.text = Localization.GetText(skinDescription.locKey, true);
				Texture2D tex = Resources.Load<Texture2D>(skinDescription.iconPath);
				if (tex != null)
				{
					_icon.texture = tex;
				}
			}
		}
		UpdateInfo();
	}

	public void UpdateInfo(MechFullInfo mechInfo = null, MechFullInfo originMech = null)
	{
		// Null arguments keep the stored mechs, so Create's path passes none while RefreshList
		// passes fresh ones.
		if (mechInfo != null)
			_mech = mechInfo;
		if (originMech != null)
			_originMech = originMech;
		// A null _originMech (a mech neither owned nor on sale) leaves the skin on sale.
		if (_originMech != null && _originMech.SkinId.Equals(AbstractFullInfo.FullSkinId(_mech.TypeId, Skin.id)))
		{
			_equipedPanel.SetActive(true);
			State = SkinState.EQUIPED;
		}
		else if (_originMech != null &&
		         _originMech.AcquiredSkins != null &&
		         _originMech.AcquiredSkins.Find(s => s.Equals(Skin.id)) != null)
		{
			_boughtPanel.SetActive(true);
			State = SkinState.BOUGTH;
		}
		else
		{
			_salePanel.SetActive(true);
			SetPrice();
			State = SkinState.SALE;
		}
		// Exactly one panel ends active, which hides any panel left on from an earlier state; e.g.
		// a row that was on sale and is now equipped loses its sale panel.
		_salePanel.SetActive(State == SkinState.SALE);
		_boughtPanel.SetActive(State == SkinState.BOUGTH);
		_equipedPanel.SetActive(State == SkinState.EQUIPED);

		// Compares against the edited mech, not the origin mech, so a picked but unbought skin
		// still shows as selected.
		Selected = _mech.SkinId.Equals(AbstractFullInfo.FullSkinId(_mech.TypeId, Skin.id));
		if (Selected)
		{
			MailMessenger.AddMessageToInbox(new SkinSelectedMailMessage(this));
		}
	}

	private void SetPrice()
	{
		// Hard price wins, then soft, then rp; e.g. hard 0, soft 500 and rp 20 show the silver
		// icon and "500". If all are zero, the icons and text stay as they were.
		if (Skin.hardPrice > 0)
		{
			_icnGold.SetActive(true);
			_icnSilver.SetActive(false);
			_icnWP.SetActive(false);
			_price.text = Convert.ToString(Skin.hardPrice);
		}
		else if (Skin.softPrice > 0)
		{
			_icnSilver.SetActive(true);
			_icnGold.SetActive(false);
			_icnWP.SetActive(false);
			_price.text = Convert.ToString(Skin.softPrice);
		}
		else if (Skin.rpPrice > 0)
		{
			_icnWP.SetActive(true);
			_icnSilver.SetActive(false);
			_icnGold.SetActive(false);
			_price.text = Convert.ToString(Skin.rpPrice);
		}
	}

	public enum SkinState
	{
		BOUGTH,
		EQUIPED,
		SALE
	}

	public bool Selected
	{
		get { return _selected; }
		// Only toggles the frame and posts no mail.
		set
		{
			_selected = value;
			_selectedFrame.SetActive(value);
		}
	}
}
