/*
 * Inspector settings for DynamicScrollableList: indicator objects, the element prefab, scrollbars,
 * selection flags and the cap on counted data.
 */
using GameUI;
using UnityEngine;

public class DynamicScrollableListData : MonoBehaviour
{
    [SerializeField]
    public GameObject HaveUpperElements;
    [SerializeField]
    public GameObject HaveLowerElements;
    [SerializeField]
    public GameObject LoadingLowerElements;
    [SerializeField]
    public GameObject LoadingUpperElements;
    [SerializeField]
    public BaseListElement ElementPrefab;
    [SerializeField]
    public ScrollbarInfinite VerticalScrollbar;
    [SerializeField]
    public ScrollbarInfinite HorizontalScrollbar;
    /// <summary>
    /// When set, new element views get a Button for click selection, and horizontal snapping to
    /// cells runs.
    /// </summary>
    [SerializeField]
    public bool UseStepsSelection = false;
    [SerializeField]
    public bool UseClickSelection = false;
    /// <summary>
    /// Once the counted window exceeds this, LoadMoreData shrinks it by one per load.
    /// </summary>
    [SerializeField]
    public int ScrollBarMaxElementsCount = 50;
}
