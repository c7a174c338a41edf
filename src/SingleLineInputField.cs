/*
 * Input field backed by one Unity InputField, so text and value are the same string and SetText
 * and SetValue are interchangeable.
 */
using UnityEngine.UI;

public class SingleLineInputField : BaseCustomInputField
{
    public InputField InputText;

    public override void ShowError()
    {
        InputText.enabled = true;
        base.ShowError();
    }

    public override void SetText(string text)
    {
        InputText.text = text;
    }

    public override void SetValue(string value)
    {
        InputText.text = value;
    }

    public override string GetValue()
    {
        return InputText.text;
    }

    public override string GetText()
    {
        return InputText.text;
    }
}
