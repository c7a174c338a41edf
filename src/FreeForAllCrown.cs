/*
 * Colors a crown image by leaderboard place, and hides the image whenever the chosen color is
 * fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeForAllCrown : MonoBehaviour
{
    [SerializeField]
    private Image _image;
    [SerializeField]
    private Color _firstColor;
    [SerializeField]
    private Color _secondColor;
    [SerializeField]
    private Color _thirdColor;
    [SerializeField]
    private Color _elseColor = new Color(0, 0, 0, 0);

    public void SetPlace(int place, int score)
    {
        // A score of zero or less gets the fallback color whatever the place, so a player without
        // frags never shows a podium crown.
        if (score <= 0)
        {
            _image.color = _elseColor;
            _image.gameObject.SetActive(!Mathf.Approximately(_elseColor.a, 0));
            return;
        }

        Color outColor;
        switch (place)
        {
            case 1:
                outColor = _firstColor;
                break;
            case 2:
                outColor = _secondColor;
                break;
            case 3:
                outColor = _thirdColor;
                break;
            default:
                outColor = _elseColor;
                break;
        }
        _image.color = outColor;
        // The image stays active only while the color's alpha is not about zero, so the default
        // fallback color, with alpha 0, hides it.
        _image.gameObject.SetActive(!Mathf.Approximately(outColor.a, 0));
    }
}
