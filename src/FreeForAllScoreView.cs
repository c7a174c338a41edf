/*
 * Writes the frag count and the place into text labels, and passes both to the crown, which uses
 * the frag count to decide whether to show.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeForAllScoreView : MonoBehaviour
{
    [SerializeField]
    private Text _killsCountLabel;
    [SerializeField]
    private Text _placeLabel;

    [SerializeField]
    private FreeForAllCrown _crownImage;

    public void SetPlace(int place, int frag)
    {
        _placeLabel.text = place.ToString();
        _crownImage.SetPlace(place, frag);
    }

    public void SetFrag(int frag)
    {
        _killsCountLabel.text = frag.ToString();
    }
}
