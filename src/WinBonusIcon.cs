/*
 * Switches a bonus icon between its available and unavailable child objects. When the bonus is
 * unavailable, it also fades the holder to half opacity through its CanvasGroup.
 */
using UnityEngine;

public class WinBonusIcon : MonoBehaviour
{
    [SerializeField] private GameObject stateAvailable;
    [SerializeField] private GameObject stateNotAvailable;
    private const float NotAvailableAlpha = 0.5f;

    public void SetIconState(bool isBonusAvailable)
    {
        stateAvailable.SetActive(isBonusAvailable);
        stateNotAvailable.SetActive(!isBonusAvailable);

        if (!isBonusAvailable)
        {
            gameObject.GetComponent<CanvasGroup>().alpha = NotAvailableAlpha;
        }
    }  
}
