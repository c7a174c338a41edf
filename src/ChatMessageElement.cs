/*
 * One row of the chat list, filled by Replicate from ChatMessageListItemData when the list reuses
 * the element. RefreshField builds the text, caching localized system text on the shared Data
 * until it is invalidated. It then picks colors and the sender label for admin, system or player
 * rows, formats the timestamp and marks the local player's messages. After the frame ends, it
 * resizes the row to fit. Clicking a player message fetches that profile and opens a popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Localization;
using System.Collections;
using GameUI;
using Game.Core;
using System;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;
using BattleMechs.Client.Model;
using BattleMechs.Client.Message;

/// <summary>
/// Single element (message) of chat view.
/// </summary>
public class ChatMessageElement : BaseListElement
{

	#region Inspector
	[SerializeField]
	private Text _senderNameLabel;
	[SerializeField]
	private Text _messageText;
	[SerializeField]
	private Text _timeStampLabel;
	[SerializeField]
	private Image _myMessageSign;
	[SerializeField]
	private Color _messageTextColor;
	[SerializeField]
	private Color _systemMessageTextColor;
	[SerializeField]
	private Color _adminMessageTextColor;

	[SerializeField]
	private bool _hoursAndMinutesOnly;
	#endregion

	#region Fields
	private Image _background;
	private ChatMessageListItemData _message;
	#endregion

	#region Vars
	/// <summary>
	/// Localization key for the sender label of admin messages.
	/// </summary>
	private const string AdminNameTag = "chat/duel_autoradmin";
	#endregion


	protected override void Start()
	{
		base.Start();
		_background = GetComponent<Image>();
	}

	public ChatMessageListItemData Message
	{
		get
		{
			return _message;
		}
		set
		{
			_message = value;
			ElementData = _message;
		}
	}

	/// <summary>
	/// Both elements then reference the same Data object, so the cached SysText is shared between
	/// them.
	/// </summary>
	public override void Replicate(BaseListElement replicantFather)
	{
		Message = (replicantFather as ChatMessageElement).Message;
		RefreshField();
	}

	public override void Replicate(BaseListElementData replicantMessage)
	{
		Message = replicantMessage as ChatMessageListItemData;
		RefreshField();
	}

	public void OnHeaderClick()
	{
	}

	public void OnMessageClick()
	{
		// System rows and clicks during the matchmaking screen do nothing.
		if (_message.data.System || MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen is MatchmakingScreen)
			return;

		string playerId = _message.data.PlayerProfileId;
		if (playerId == null)
			return;

		MenuContext.CoreGameUI.ShowLoadingSplash(false);
		// The loading splash is hidden on both success and failure; a popup opens only for a
		// non-null profile.
		MenuContext.ClanController.GetPlayerProfile(playerId,
			delegate (PlayerProfile profile)
			{
				if (profile != null)
				{
					ClanPlayerBasePopup.Create(new ClanPlayerProfileWrapper(profile), "chat_message");
				}
				MenuContext.CoreGameUI.HideLoadingSplash();
			},
			delegate (int status, ResponseError code, ErrorMessage message)
			{
				MenuContext.CoreGameUI.HideLoadingSplash();
			});
	}

	private void RefreshField()
	{
		ChatMessageListItemData.Data data = _message.data;
		string messageText = string.Empty;
		if (data.System)
		{
			if (data.SysTextInvalidated)
			{
				string text = null;
				if (data.ResolvedArgs == null)
				{
					text = Game.Localization.Localization.GetText(data.TextKey, true);
				}
				else
				{
					// If any name is still unresolved, text stays null, so SysText keeps its
					// previous value (initially the placeholder) and the invalidated flag stays
					// set for the next refresh.
					bool invalidNamePresent = data.ResolvedArgs.FindIndex((arg) => { return arg == null; }) != -1;
					if (!invalidNamePresent)
					{
						text = Game.Localization.Localization.GetFormattedText(data.TextKey, data.ResolvedArgs.ToArray());
					}
				}

				if (text != null)
				{
					data.SysText = text;
					data.SysTextInvalidated = false;
				}
			}

			messageText = data.SysText;
		}
		else
		{
			messageText = data.Text;
		}

		_messageText.text = messageText;

		// Admin rows take the admin color and a localized label even for system messages;
		// otherwise the sender label is hidden for system rows.
		if (data.ByAdmin)
		{
			_messageText.color = _adminMessageTextColor;
			_senderNameLabel.color = _adminMessageTextColor;
			_senderNameLabel.text = Game.Localization.Localization.GetText(AdminNameTag);
			_senderNameLabel.gameObject.SetActive(true);
		}
		else
		{
			_messageText.color = data.System ? _systemMessageTextColor : _messageTextColor;
			_senderNameLabel.text = data.PlayerName;
			_senderNameLabel.gameObject.SetActive(!data.System);
			_senderNameLabel.color = _messageTextColor;
		}


		// With _hoursAndMinutesOnly the short style is used, otherwise the general "g" date-time
		// pattern, both in local time.
		_timeStampLabel.text = _hoursAndMinutesOnly ? DateTimeConverter.CulturalStyleShort(ServerTimeUtils.LocalTimeFromServerTime(data.Time)) : DateTimeConverter.CulturalStyle(ServerTimeUtils.LocalTimeFromServerTime(data.Time), "g");

		SetTransparency(ElementData.IsOdd);

		if (_myMessageSign != null)
			_myMessageSign.gameObject.SetActive(data.PlayerProfileId == Player.id);

		// Coroutines cannot start on an inactive object, so the height is only recalculated while
		// the row is shown.
		if (this.gameObject.activeInHierarchy)
			StartCoroutine(RecalculateTextfieldSize());
	}

	IEnumerator RecalculateTextfieldSize()
	{
		// Waits for the end of the frame so the text has been laid out, then sets the row to the
		// text height plus 40.
		yield return new WaitForEndOfFrame();
		GetComponent<LayoutElement>().preferredHeight = (_messageText.rectTransform.sizeDelta.y + 40f);
	}

	public override void SetTransparency(bool odd)
	{
		// The Image is fetched here too when Start has not yet run.
		if (_background == null)
		{
			_background = GetComponent<Image>();

			if (_background == null)
				return;
		}

		// Keeps the color and sets alpha to 0.3 for odd rows and 0.5 for even ones.
		_background.color = new Color(_background.color.r, _background.color.g, _background.color.b, odd ? 0.3f : 0.5f);

		base.SetTransparency(odd);
	}
}
