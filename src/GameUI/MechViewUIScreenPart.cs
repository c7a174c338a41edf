/*
 * Shows the selected mech in a 3D workshop view that the user can rotate by dragging, with a skin
 * shop panel, buy and equip buttons, and a button that shares a snapshot. On show it takes the
 * selected mech from CoreGameUI, binds it to the 3D slot, records the buy button's position and
 * builds the skin list. A chosen skin arrives as a SkinSelectedMailMessage, which sets
 * _selectedSkin and switches the buy and equip buttons. Opening the skin box shifts the camera and
 * the three action buttons by fixed deltas; _cameraMoved records the shift so it is undone once. A
 * purchase goes through the wallet and then the REST Add call, and falls back to Install if Add
 * fails. Results are announced by mail after the garage refreshes the mech.
 */
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Actor;
using Game.Common;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Game.Resource;
using Game.Skin;
using Game.Snapshot;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GameUI
{
	public class MechViewUIScreenPart : BaseUIScreenPart, IMailSubscriber<SkinSelectedMailMessage>
	{
		public DragControlEventsPanel touchInput;

		[SerializeField]
		private GameObject _skinBox;
		[SerializeField]
		private Button _btnShowPanel;
		[SerializeField]
		private Button _btnHidePanel;

		[SerializeField]
		private Button _btnBuySkin;
		[SerializeField]
		private ChangeIconById _currencyIcon;
		[SerializeField]
		private Text _currencyCount;

		[SerializeField]
		private Button _btnEquipSkin;

		[SerializeField]
		private Button _btnShareSnapshot;


		protected MechFullInfo _selectedMech;
		protected WorkshopSceneController _mech3DView;
		private SkinListElement _selectedSkin;
		/// <summary>
		/// Holds the current REST call; every success and error callback releases it with
		/// SafeRelease.
		/// </summary>
		private Holder _holder;

		public float rotationSpeed = 360;
		/// <summary>
		/// True while the camera and buttons are shifted for an open skin box, so the shift is not
		/// applied twice.
		/// </summary>
		private bool _cameraMoved;
		/// <summary>
		/// The camera moves 3 units along local x when the skin box opens; the buttons move by
		/// _buyButtonDelta in the opposite direction.
		/// </summary>
		private Vector3 _cameraDelta = new Vector3(3, 0, 0);

		private Vector2 _buyButtonDefaultPos;
		private Vector2 _buyButtonDelta = new Vector2(3, 0);

		private SnapshotRequest _snapshotRequest;
		/// <summary>
		/// The snapshot is requested at 1200 by 630 pixels.
		/// </summary>
		private const int SNAPSHOT_SX = 1200;
		private const int SNAPSHOT_SY = 630;

		#region UIElement override
		protected override void Start()
		{
			base.Start();
			// The mail subscription lasts from Start until OnDestroy, while the drag subscription
			// follows show and hide, so skin messages are handled even while the screen is hidden.
			MailMessenger.Subscribe<SkinSelectedMailMessage>(this);
		}

		protected override void OnDestroy()
		{
			// Cancels a snapshot that is still pending, so it does not finish after the screen is
			// destroyed.
			if (_snapshotRequest != null) _snapshotRequest.Cancel();

			UnsubscribeFromComponets();
			MailMessenger.Unsubscribe<SkinSelectedMailMessage>(this);
			base.OnDestroy();
		}

		private void SubscribeToComponets()
		{
			if (touchInput != null)
				touchInput.onDrag += OnDrag;
		}

		private void UnsubscribeFromComponets()
		{
			if (touchInput != null)
				touchInput.onDrag -= OnDrag;
		}

		protected override void OnShowActions()
		{
			base.OnShowActions();

			SubscribeToComponets();

			// Only the show path passes true, which animates the camera field of view to fit the
			// mech's bounding box; later updates keep the camera as it is.
			UpdateSelectedMech(true);
			Update3DMechView();

			// Recorded on every show, before UpdateSkinShop may shift the buttons;
			// SetCameraPosition places the buttons relative to this value.
			_buyButtonDefaultPos = _btnBuySkin.transform.position;

			UpdateSkinShop();
		}

		protected override void OnHideActions()
		{
			UnsubscribeFromComponets();

			// Undoes the shift so that the next show starts with the camera unshifted.
			if (_cameraMoved) SetCameraPosition();

			if (_mech3DView != null)
			{
				_mech3DView.mechSlot3D.mech = null;
			}

			base.OnHideActions();
		}
		#endregion UIElement override

		public void Set3DMechView(WorkshopSceneController control)
		{
			_mech3DView = control;
		}

		#region MailSubscriber impl
		public void MailReceived(SkinSelectedMailMessage message)
		{
			_selectedSkin = message.SkinItem;
			UpdateSkinShopButton();
			UpdateSelectedMech();
		}
		#endregion MailSubscriber impl

		protected virtual void Update3DMechView()
		{
			UpdateSelectedMech();
		}

		protected virtual void UpdateSelectedMech(bool cameraAnim = false)
		{
			_selectedMech = MenuContext.CoreGameUI.MechListSelectedMech;
			// _selectedMech is updated even when no 3D view has been set through Set3DMechView.
			if (_mech3DView == null)
			{
				return;
			}

			_mech3DView.mechSlot3D.mech = _selectedMech;
			if (cameraAnim)
			{
				IRenderable r = _mech3DView.mechSlot3D.mechInstance.FindIface<IRenderable>();
				_mech3DView.mechSlotCamera.AnimateToFovByMechBbox(r);
			}
		}

		#region SkinShop

		private void UpdateSkinShop()
		{
			if (!Player.skinsEnabled)
			{
				_btnShowPanel.gameObject.SetActive(false);
				_btnHidePanel.gameObject.SetActive(false);
				_btnShareSnapshot.gameObject.SetActive(false);
				_skinBox.gameObject.SetActive(false);
				return;
			}

			List<SkinTypeMessage> list = SkinAdapter.GetSkins(_selectedMech.TypeId);

			// The skin list is built first and the box is hidden; visibility is decided below.
			SkinList.Create(_selectedMech, _skinBox.GetComponent<RectTransform>());
			_skinBox.gameObject.SetActive(false);

			var showButtons = false;
			foreach (var skinResource in list)
			{
				if (skinResource.inShop)
				{
					string skinLocalId = AbstractFullInfo.FullSkinId(_selectedMech.TypeId, skinResource.id);
					// A skin counts only if it is in the shop and its full local id is known to
					// the skin resource provider; one such skin is enough to show the box.
					if (ResourceProvider<ISkin>.instance.GetIndex(skinLocalId) != -1)
					{
						showButtons = true;						
						break;
					}					
				}
			}			

			// A mech with an empty Id never gets the skin box.
			_skinBox.SetActive(showButtons && !string.IsNullOrEmpty(_selectedMech.Id));

			_btnShowPanel.gameObject.SetActive(!_skinBox.GetActive() && list.Count > 0);
			_btnHidePanel.gameObject.SetActive(_skinBox.GetActive() && list.Count > 0);			

			// With useDefault set to true, this call shifts the camera if the box is open and no
			// shift is in place; otherwise it does nothing, and it never undoes a shift.
			SetCameraPosition(true);
		}

		public void OnShowSkinsClick()
		{
			_skinBox.SetActive(!_skinBox.GetActive());

			_btnShowPanel.gameObject.SetActive(!_skinBox.GetActive());
			_btnHidePanel.gameObject.SetActive(_skinBox.GetActive());

			SetCameraPosition();
		}

		private void SetCameraPosition(bool useDefault = false)
		{
			if (_mech3DView != null)
			{
				// For example, when the box opens with the camera unshifted, the camera gains +3
				// on x, the buttons move to the default position minus (3,0) and _cameraMoved
				// becomes true. A later call without useDefault reverses both changes and clears
				// the flag.
				if (!_cameraMoved && _skinBox.GetActive())
				{
					_mech3DView.mechSlotCamera.camera.transform.localPosition += _cameraDelta;

					_btnBuySkin.transform.position = _buyButtonDefaultPos - _buyButtonDelta;
					_btnEquipSkin.transform.position = _buyButtonDefaultPos - _buyButtonDelta;
					_btnShareSnapshot.transform.position = _buyButtonDefaultPos - _buyButtonDelta;
					_cameraMoved = true;
				}
				else if (!useDefault)
				{
					_mech3DView.mechSlotCamera.camera.transform.localPosition -= _cameraDelta;

					_btnBuySkin.transform.position = _buyButtonDefaultPos;
					_btnEquipSkin.transform.position = _buyButtonDefaultPos;
					_btnShareSnapshot.transform.position = _buyButtonDefaultPos;
					_cameraMoved = false;
				}
			}
		}

		private void UpdateSkinShopButton()
		{
			// With no skin chosen, or a mech without an id, all three action buttons are hidden.
			if (_selectedSkin == null || string.IsNullOrEmpty(_selectedMech.Id))
			{
				_btnBuySkin.gameObject.SetActive(false);
				_btnEquipSkin.gameObject.SetActive(false);
				_btnShareSnapshot.gameObject.SetActive(false);
				return;
			}

			// A SALE skin shows buy and a BOUGTH skin shows equip; the share button stays hidden
			// in both cases.
			_btnBuySkin.gameObject.SetActive(_selectedSkin.State == SkinListElement.SkinState.SALE);
			_btnEquipSkin.gameObject.SetActive(_selectedSkin.State == SkinListElement.SkinState.BOUGTH);
			_btnShareSnapshot.gameObject.SetActive(false);

			if (_selectedSkin.State == SkinListElement.SkinState.SALE)
			{
				// The prices are checked in the order hard, soft, rp, and the first positive one
				// is shown. With hard 0 and soft 500, the silver icon shows "500". If all three
				// are zero, the icon and count keep their previous values.
				if (_selectedSkin.Skin.hardPrice > 0)
				{
					ChangeIconById.Change("gold", _currencyIcon.gameObject);
					_currencyCount.text = _selectedSkin.Skin.hardPrice.ToString();
				}
				else if (_selectedSkin.Skin.softPrice > 0)
				{
					ChangeIconById.Change("silver", _currencyIcon.gameObject);
					_currencyCount.text = _selectedSkin.Skin.softPrice.ToString();
				}
				else if (_selectedSkin.Skin.rpPrice > 0)
				{
					ChangeIconById.Change("wp", _currencyIcon.gameObject);
					_currencyCount.text = _selectedSkin.Skin.rpPrice.ToString();
				}
			}
		}

		public void OnBuySkinClick()
		{			
			// The current screen type name is sent with the Add request as the purchase source.
			var source = MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.ScreenType.ToString();
			Price price = new Price(_selectedSkin.Skin.softPrice, _selectedSkin.Skin.hardPrice, _selectedSkin.Skin.rpPrice);
			// Passed to Wallet.TryBuy as its callback; the REST calls start only from there.
			System.Action onSuccess = () =>
			{
				MenuContext.CoreGameUI.ShowLoadingSplash(true);
				_holder = RestApiClient.SkinResource.Add(
					_selectedMech.Id, _selectedSkin.Skin.id, true, source,
					(responce) => {
						Player.garage.UpdateMechInfo(_selectedMech.Id, (mechFullInfo) =>
						{
							// The bought message is posted only after the garage has refreshed the
							// mech.
							MailMessenger.AddMessageToInbox(new SkinBoughtMailMessage(_selectedSkin));
						}
						);
						Player.LoadLightInfo();
						MenuContext.CoreGameUI.HideLoadingSplash();
						_holder.SafeRelease();
					},
					(ecode, err, emsg) =>
					{
						// When Add fails, the skin is installed instead; if that also fails, an
						// error is shown and the mech is refreshed without a message.
						_holder = RestApiClient.SkinResource.Install(
							_selectedMech.Id, _selectedSkin.Skin.id,
							(responce) => {
								MenuContext.CoreGameUI.HideLoadingSplash();
								Player.garage.UpdateMechInfo(_selectedMech.Id, (mechFullInfo) =>
								{
									MailMessenger.AddMessageToInbox(new SkinEquipedMailMessage(_selectedSkin));
								}
								);
								_holder.SafeRelease();
							},
							(eecode, eerr, eemsg) =>
							{
								ErrorPopup.Create(Localization.GetText("skins/error_loading"));
								MenuContext.CoreGameUI.HideLoadingSplash();
								Player.garage.UpdateMechInfo(_selectedMech.Id);
								_holder.SafeRelease();
							}
						);
					}
				);
			};

			MenuContext.Wallet.TryBuy(price, "buy/skin", string.Empty, onSuccess);
		}

		public void OnEquipSkinClick()
        {
			MenuContext.CoreGameUI.ShowLoadingSplash(true);
			_holder = RestApiClient.SkinResource.Install(
				_selectedMech.Id, _selectedSkin.Skin.id,
				(responce) => {
					// The equipped message is posted once the garage refresh completes, as in the
					// buy path.
					Player.garage.UpdateMechInfo(_selectedMech.Id, (mechFullInfo) =>
					{
						MailMessenger.AddMessageToInbox(new SkinEquipedMailMessage(_selectedSkin));
					}
					);
					MenuContext.CoreGameUI.HideLoadingSplash();
					_holder.SafeRelease();
				},
				(ecode, err, emsg) =>
				{
					ErrorPopup.Create(Localization.GetText("skins/error_loading"));
					Player.garage.UpdateMechInfo(_selectedMech.Id);
					MenuContext.CoreGameUI.HideLoadingSplash();
					_holder.SafeRelease();
				}
			);
		}

		#endregion SkinShop

		protected virtual void OnDrag(Vector2 screenPercentOffset)
		{
			if (_mech3DView != null)
			{
				// The y axis is inverted. With an offset of (0.1, 0.05) and rotationSpeed 360, the
				// camera rotates by (36, -18).
				var rot = new Vector2(screenPercentOffset.x * rotationSpeed, -screenPercentOffset.y * rotationSpeed);
				_mech3DView.mechSlotCamera.Rotate(rot);
			}
		}

		public void OnBackClick()
		{
			MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen();
		}

		#region Make snapshot

		public void OnShareButtonClick()
        {
			// The button component is disabled to block repeated taps until OnSnapshotFinished
			// re-enables it.
			_btnShareSnapshot.enabled = false;

			// Closes the skin box, and undoes the camera shift, before the capture.
			if (_skinBox.GetActive() && Player.skinsEnabled)
			{
				OnShowSkinsClick();
			}

			_snapshotRequest = new SnapshotRequest(null, OnSnapshotSuccess, OnSnapshotFailure,
				new MechView3DSnapshotSettings
				{
					w = SNAPSHOT_SX,
					h = SNAPSHOT_SY,
				}, gameObject, "SnapshotAgent");

			_snapshotRequest.Launch();
		}

		private void OnSnapshotSuccess(SnapshotRequest sender)
		{
			MenuContext.ShareService.ShareScreenshot(PostInfo.PostType.MechView, sender.Snapshot);
			OnSnapshotFinished();
		}

		private void OnSnapshotFailure(SnapshotRequest sender)
		{
			OnSnapshotFinished();
		}

		private void OnSnapshotFinished()
		{
			// Success and failure both end here, clearing the request and re-enabling the share
			// button.
			_snapshotRequest = null;
			_btnShareSnapshot.enabled = true;
		}

		#endregion
	}
}
