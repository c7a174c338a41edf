/*
 * Field whose shown text and stored value are kept separately. Clicking opens the support topic
 * selector; the chosen topic's localized name becomes the text and its payload becomes the value.
 * Picking a topic also hides the error and the placeholder.
 */
using System;
using Game.Localization;
using UnityEngine.UI;

public class PopupInputField : BaseCustomInputField
{
	private string _value;
	public Text FieldText;
	public Text PlaceholderText;

	public Action OnClick;

	override public void SetValue(string value)
	{
		_value = value;
	}

	override public void SetText(string text)
	{
		FieldText.text = text;
	}

	override public string GetValue()
	{
		return _value;
	}

	override public string GetText()
	{
		return FieldText.text;
	}

	public void OnInputFieldClick()
	{
		GameUI.SupportTopicSelectorPopup.Create((GameUI.SupportTopics supportTopics) => {
			SetText(Localization.GetText(supportTopics.Topic));
			SetValue(supportTopics.Payload);
			ShowValue();
		});
	}

	private void ShowValue()
	{
		ErrorText.enabled = false;
		ErrorImage.enabled = false;
		if (PlaceholderText != null)
		{
			PlaceholderText.enabled = false;
		}
	}
}
