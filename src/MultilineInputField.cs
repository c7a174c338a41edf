/*
 * Multiline variant that keeps the placeholder hidden while an error is shown. When it is enabled
 * with an error visible, it hides the placeholder after the frame ends.
 */
using System.Collections;
using UnityEngine;

public class MultilineInputField : SingleLineInputField
{
    private void OnEnable()
    {
        if (ErrorText.enabled)
        {
            StartCoroutine(turnOffPlaceholder());
        }
    }

    private IEnumerator turnOffPlaceholder()
    {
        yield return new WaitForEndOfFrame();
        InputText.placeholder.enabled = false;
    }

    public override void ShowError()
    {
        InputText.placeholder.enabled = false;
        base.ShowError();
    }
}
