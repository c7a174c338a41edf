/*
 * Handles the back action and optional button focus navigation for the menu UI. Each frame Update
 * turns a Cancel or Escape press into closing the top dialog or, with none open, the current
 * screen's back action, unless a LockBackButtonMessage has disabled it. When navigation is
 * enabled, screen and dialog messages set a flag that makes Update select the first button again,
 * and the focused button is tinted red until focus moves.
 */
using UnityEngine;
using Game.Mail;
using Game.Core;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class GarageNavigation : MonoBehaviour, IMailSubscriber<ScreenChangedMessage>, IMailSubscriber<DialogStateUpdatedMessage>, IMailSubscriber<LockBackButtonMessage>
{
	private bool	_forceUpdateSelectable	= false;
	
	private GameObject	_selectedGO			= null;
	private Button		_selectedButton		= null;
	private Color		_originalColor;

	private bool		_navigatonEnabled	= false;
	private bool		_isBackButtonEnabled = true;

	/// <summary>
	/// The screen and dialog subscriptions depend on _navigatonEnabled at enable time, and
	/// OnDisable checks the same flag, so it must not change while the component is enabled.
	/// </summary>
	void OnEnable()
	{
		MailMessenger.Subscribe<LockBackButtonMessage>(this);
		if (_navigatonEnabled)
		{
			MailMessenger.Subscribe<ScreenChangedMessage>(this);
			MailMessenger.Subscribe<DialogStateUpdatedMessage>(this);
		}
	}
	
	void OnDisable()
	{
		MailMessenger.Unsubscribe<LockBackButtonMessage>(this);
		if (_navigatonEnabled)
		{
			MailMessenger.Unsubscribe<ScreenChangedMessage>(this);
			MailMessenger.Unsubscribe<DialogStateUpdatedMessage>(this);
		}
	}

	void Update()
	{
		if (_isBackButtonEnabled)
		{
			ProcessBackButton();
		}

		if (_navigatonEnabled)
		{
			if (EventSystem.current.currentSelectedGameObject == null || _forceUpdateSelectable)
			{
				// The flag is cleared only once a selectable exists, so a forced reselect waits
				// across frames until the UI has one.
				if (Selectable.allSelectables.Count > 0)
				{
					ForceSelect();
					_forceUpdateSelectable = false;
				}
			}

			if(_selectedGO != EventSystem.current.currentSelectedGameObject)
			{
				Deselect();
				Select(EventSystem.current.currentSelectedGameObject);
			}
		}
	}

	private void ProcessBackButton()
	{
		if (Input.GetButtonDown ("Cancel")) 
		{
			ProcessCancel();
			return;
		}
		
		// Special case for Escape key
		if (Input.GetKeyDown(KeyCode.Escape)) 
		{
			ProcessCancel();
			return;
		}
	}

	protected void ForceSelect()
	{
		Selectable firstSelectable = Selectable.allSelectables.Find(Filter);

		if(firstSelectable != null)
		{
			firstSelectable.Select();
		}
	}

	protected bool Filter(Selectable candidate)
	{
		return candidate.GetComponent<Button>() != null;
	}

	public void MailReceived(DialogStateUpdatedMessage message)
	{
		if (message.State == DialogStateUpdatedMessage.DialogState.SHOWN)
		{
			_forceUpdateSelectable = true;
    }
		else if(message.State == DialogStateUpdatedMessage.DialogState.DESTROYED)
		{
			_forceUpdateSelectable = true;
		}
	}
	
	public void MailReceived(ScreenChangedMessage message)
	{
		_forceUpdateSelectable = true;
	}

	protected void ProcessCancel()
	{
		// Back is ignored while screens transition or the fade overlay is active.
		if (MenuContext.CoreGameUI.UIRoot.ScreensManager.InTransition || MenuContext.CoreGameUI.UIRoot.FadeInOutController.gameObject.activeInHierarchy)
			return;

		UISoundsController.instance.PlaySound(UISounds.Click);

		// CloseActiveWindow returning false means no dialog was open, so the press goes to the
		// current screen.
		if (!MenuContext.CoreGameUI.UIRoot.DialogManager.CloseActiveWindow())
		{
			MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.OnBackPressed();
		}
	}

	private void Deselect()
	{
		if (this._selectedButton != null && this._selectedButton.image != null)
		{
			this._selectedButton.image.color = _originalColor;
		}
		this._selectedGO = null;
		this._selectedButton = null;
	}

	private void Select(GameObject selectedGO)
	{
		if (selectedGO == null)
		{
			return;
		}

		Button selectedButton = selectedGO.GetComponent<Button> ();
		if (selectedButton == null)
		{
			return;
		}

		this._selectedGO = selectedGO;
		this._selectedButton = selectedButton;

		//Если у кнопки есть подсвечивающийся спрайт, не трогаем её
		if(selectedButton.spriteState.highlightedSprite == null && selectedButton.image != null)
		{
			// Saved so Deselect can restore it when focus leaves.
			this._originalColor = selectedButton.image.color;
			selectedButton.image.color = CreateSelectedColor(selectedButton.image.color);
		}
	}

	protected Color CreateSelectedColor(Color currColor)
	{
		// Pure red keeping the button's alpha, e.g. a button at alpha 0.5 stays at 0.5.
		return new Color(1.0f, 0.0f, 0.0f, currColor.a);
	}

	public void MailReceived(LockBackButtonMessage message)
	{
		_isBackButtonEnabled = message.IsBackAllowed;
	}


}
