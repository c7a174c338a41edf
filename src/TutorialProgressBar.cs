/*
 * Numbered progress row for the tutorial. StandartShow builds one page per step from a prefab, and
 * SetPage marks the pages before the current step as done and animates the newest of them. Finish
 * animates the last page when the tutorial stops. StandartShow has to run before SetPage, which
 * indexes _pages directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialProgressBar : MonoBehaviour
{
    [SerializeField]
    private GameObject _pagePrefab;

    private GameObject[] _pages;

    public void StandartShow(int count)
    {
        _pages = new GameObject[count];

        for (int i = 0; i < count; i++)
        {
            // Labels are one-based, so three steps give pages "1", "2" and "3".
            _pages[i] = Create((i + 1).ToString());
        }
    }

    private GameObject Create(string text)
    {
        GameObject page = Instantiate(_pagePrefab);

        if (page != null)
        {
            RectTransform rt = page.GetComponent<RectTransform>();
            // Passing false keeps the prefab's local layout rather than its world position under
            // the new parent.
            rt.SetParent(gameObject.GetComponent<RectTransform>(), false);

            page.GetComponentInChildren<Text>().text = text;

            GameUI.TutorialPageElement element = page.GetComponent<GameUI.TutorialPageElement>();
            if (element != null)
            {
                element.SetState(false, false);
            }
        }
        return page;
    }

    /// <summary>
    /// count is the current step index. With 4 pages, SetPage(2) marks pages 0 and 1 done, animates
    /// page 1 only, and dims pages 2 and 3; SetPage(0) dims all of them.
    /// </summary>
    public void SetPage(int count)
    {
        for (int i = 0; i < _pages.Length; i++)
        {
            _pages[i].GetComponent<GameUI.TutorialPageElement>().SetState(i < count, i == count - 1);
        }
    }

    public void Finish()
    {
        // The controllers only call SetPage with a step index below the page count, so the last
        // page gets marked done here. The null check covers a stop before StandartShow has run.
        if(_pages != null && _pages.Length > 0)
        {
            _pages[_pages.Length - 1].GetComponent<GameUI.TutorialPageElement>().SetState(true, true);
        }
    }

    private void OnDestroy()
    {
        _pagePrefab = null;

        _pages = null;
    }
}
