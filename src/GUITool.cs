/*
 * Switches a button between enabled and disabled looks by toggling interactable and the alpha of
 * its Image.
 */
using UnityEngine.UI;

public static class GUITool
{

	private const float ActiveButtonColorAlpha = 1.0f;
	private const float PassiveButtonColorAlpha = 0.3f;

    /// <summary>
    /// Keeps the image's RGB and sets alpha to 1 when enabled or 0.3 when disabled; the button must
    /// carry an Image component.
    /// </summary>
    public static void SetButtonColorState(ref Button button, bool state)
	{
		var color = button.GetComponent<Image>().color;
		if(state)
		{
			button.interactable = true;
			button.GetComponent<Image>().color = new UnityEngine.Color(color.r, color.g, color.b, ActiveButtonColorAlpha);
		}
		else
		{
			button.interactable = false;
			button.GetComponent<Image>().color = new UnityEngine.Color(color.r, color.g, color.b, PassiveButtonColorAlpha);
		}
	}
}
