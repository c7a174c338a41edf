/*
 * Page indicator that keeps one Toggle pin per page of a horizontal ScrollRect and switches on the
 * pin of the page being viewed. SetPageCount grows the list by cloning the template pin under the
 * same parent, or destroys the surplus tail. It then passes the count and the ScrollRect on to the
 * base class.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class HorizontalScrollrectPageIndicator : HorizontalScrollrectPageWidget
{
    private List<Toggle> _pins;

    private Toggle ProtoPin 
    {
        get
        {
            return _.GetComponent<Toggle>("#pin");
        }
    }

    private int _currentPage = 0;

    public override void SetPageCount(int pageCount, ScrollRect scrollRect)
    {
        SetRoot();

        if (_pins == null)
        {
            _pins = new List<Toggle>(pageCount);
        }
        if (pageCount >= _pins.Count)
        {
            var pinsToAdd = pageCount - _pins.Count;
            for (int i = 0; i < pinsToAdd; i++)
            {
                var item = Object.Instantiate(ProtoPin, ProtoPin.transform.parent);
                item.gameObject.SetActive(true);
                _pins.Add(item);
            }
        }
        else
        {
            var removedTail = _pins.GetRange(pageCount, _pins.Count - pageCount);
            foreach (var pin in removedTail)
            {
                Object.Destroy(pin.gameObject);
            }

            _pins = _pins.GetRange(0, pageCount);
        }
        base.SetPageCount(pageCount, scrollRect);
    }

    protected override void OnScrollValueChanged(Vector2 value)
    {
        if (_pins.Count == 0)
            return;

        // For example, with 4 pins and x = 0.6, each page takes 0.25, and 0.6 / 0.25 = 2.4 selects
        // pin 2. An x of 1 gives 4, which the clamp turns into the last pin.
        var pagesSpace = Mathf.Clamp01(value.x);
        var pageSpace = 1f / _pins.Count;
        var currentPagesSpace = pagesSpace / pageSpace;
        var currentPage = Mathf.FloorToInt(currentPagesSpace);

        if (_pins.Count >= currentPage)
        {
            _pins[Mathf.Clamp(currentPage, 0, _pins.Count - 1)].isOn = true;
        }
    }
}
