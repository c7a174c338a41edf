/*
 * Shows a count badge that is hidden whenever the count is zero or negative, while its text is
 * still updated.
 */
using UnityEngine;
using UnityEngine.UI;

public class BadgeCounter : MonoBehaviour
{
    [SerializeField]
    private Text _counterText;

    public void SetCount(int count)
    {
        gameObject.SetActive(count > 0);
        _counterText.text = UIUtils.GetStringWithUpperLimit(count, 11L);
    }
}
