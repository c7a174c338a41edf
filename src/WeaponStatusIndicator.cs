/*
 * Shows one weapon button's number and selection state. The label displays the 1-based index,
 * Enable swaps the text color and background, and SetVisible toggles the children while leaving
 * this object active.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponStatusIndicator : MonoBehaviour {

    public Color selectedTextColor;
    public Color deselectedTextColor;

    [SerializeField] private Text label;
    [SerializeField] private Image back;

    public int index { get; private set; }

    public void SetIndex(int i)
    {
        index = i;
        // Example: index 0 is shown as "1".
        label.text = (i + 1).ToString();
    }

    public void Enable(bool state)
    {
        if (!state)
        {
            label.color = deselectedTextColor;
            back.enabled = false;
        }
        else
        {
            label.color = selectedTextColor;
            back.enabled = true;
        }
    }

    public void SetVisible(bool visible)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(visible);
        }
    }
}
