/*
 * Splits Unity objects into pages stored in a dictionary keyed 0, 1, 2… and walks them page by
 * page or element by element. _currentPage and _currentElementOnPage form one shared cursor.
 * GetPage moves only the page part, the element methods move both parts, and Add with elementShown
 * moves the cursor onto the added element. Changing SizeOfPage reflows every element into new
 * pages and leaves the cursor as it was. Clear empties the pages and puts the cursor before the
 * first element.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Paginator<T> where T : Object {

    /// <summary>
    /// This is null until the first Add or Clear. GetPage and the element methods read it without a
    /// check, so one of those calls must come first.
    /// </summary>
    public Dictionary<int, List<T>> _paginatorDictionary { get; private set; }

    private int _sizeOfPage;
    private int _currentPage;
    /// <summary>
    /// -1 means the cursor sits before the first element, so the first GetNextElement lands on
    /// index 0.
    /// </summary>
    private int _currentElementOnPage = -1;

    public Paginator(int sizeOfPage) {
        _sizeOfPage = sizeOfPage;
    }

    public int SizeOfPage {
        get {
            return _sizeOfPage;
        }
        set {
            // The reflow runs with the old size before the field changes. Sizes must be positive,
            // because page counts divide by them.
            rebuildDictionary(_sizeOfPage, value);
            _sizeOfPage = value;
        }
    }

    public void Add(List<T> newList) {
        if (_paginatorDictionary == null) {
            _paginatorDictionary = new Dictionary<int, List<T>>();
        }

        // New pages go after the existing ones, and a partly filled last page is not topped up.
        // For example, size 3 with 7 items gives pageCount (7+2)/3 = 3, with pages of 3, 3 and 1.
        int startPage = _paginatorDictionary.Count;
        int pageCount = (newList.Count + _sizeOfPage - 1) / _sizeOfPage;
        for (int i = 0; i < pageCount; i++) {
            _paginatorDictionary.Add(startPage + i, newList.GetRange(i * _sizeOfPage, Mathf.Min(_sizeOfPage, newList.Count - i * _sizeOfPage)));
        }
    }

    public void Add(T newElement, bool elementShown = false) {
        if (_paginatorDictionary == null) {
            _paginatorDictionary = new Dictionary<int, List<T>>();
        }

        // The last page is taken as Count-1, which relies on the keys running from 0 without gaps.
        int lastIndex = _paginatorDictionary.Keys.Count > 0 ? _paginatorDictionary.Keys.Count - 1 : 0;

        // A full last page sends the element to the next page index.
        if (_paginatorDictionary.Count > 0 && _paginatorDictionary[lastIndex].Count >= _sizeOfPage) {
            lastIndex++;
        }

        if (_paginatorDictionary.ContainsKey(lastIndex) && _paginatorDictionary[lastIndex].Count <= _sizeOfPage) {
            _paginatorDictionary[lastIndex].Add(newElement);
        } else {
            _paginatorDictionary.Add(lastIndex, new List<T>(){newElement});
        }

        // With elementShown set, the cursor moves onto the new element.
        if (elementShown) {
            _currentPage = lastIndex;
            _currentElementOnPage = _paginatorDictionary[lastIndex].Count - 1;
        }
    }

    public List<T> GetPage(int pageNum) {
        // Only an existing page moves _currentPage. A missing page returns null and leaves the
        // cursor unchanged.
        if (_paginatorDictionary.ContainsKey(pageNum)) {
            _currentPage = pageNum;
            return _paginatorDictionary[pageNum];
        }

        return null;
    }

    public List<T> GetNextPage() {
        return GetPage(_currentPage + 1);
    }

    public List<T> GetPreviousPage() {
        return GetPage(_currentPage - 1);
    }

    public T GetNextElement() {
        _currentElementOnPage++;

        // After _sizeOfPage elements the cursor wraps to element 0 of the next page.
        if (_currentElementOnPage >= _sizeOfPage) {
            _currentElementOnPage = 0;
            _currentPage++;
        }

        // Past the end, the step is undone so the cursor stays on the last element, and null is
        // returned.
        if (!_paginatorDictionary.ContainsKey(_currentPage) || _paginatorDictionary[_currentPage].Count <= _currentElementOnPage) {
            if (_currentElementOnPage == 0) {
                _currentPage--;
                _currentElementOnPage = _sizeOfPage - 1;
            } else {
                _currentElementOnPage--;
            }

            return null;
        }

        return _paginatorDictionary[_currentPage][_currentElementOnPage];
    }

    public bool GotNextElement() {
        // This repeats GetNextElement's step without moving the cursor. newCurPage holds the
        // element index and newCurElementOnPage holds the page.
        int newCurPage = _currentElementOnPage;
        int newCurElementOnPage = _currentPage;

        newCurPage++;

        if (newCurPage >= _sizeOfPage) {
            newCurPage = 0;
            newCurElementOnPage++;
        }

        if (!_paginatorDictionary.ContainsKey(newCurElementOnPage) || _paginatorDictionary[newCurElementOnPage].Count <= newCurPage) {
            return false;
        }

        return true;
    }

    public T GetPrevElement() {
        _currentElementOnPage--;

        // Before element 0 the cursor wraps to the last slot of the previous page.
        if (_currentElementOnPage < 0) {
            _currentElementOnPage = _sizeOfPage - 1;
            _currentPage--;
        }

        // Stepping before page 0 clamps the cursor to page 0, element 0, and returns null.
        if (_currentPage < 0) {
            _currentPage = 0;
            _currentElementOnPage = 0;
            return null;
        }

        if (_paginatorDictionary.ContainsKey(_currentPage) && _paginatorDictionary[_currentPage].Count > _currentElementOnPage) {
            return _paginatorDictionary[_currentPage][_currentElementOnPage];
        }

        return null;
    }

    public bool GotPrevElement() {
        // This repeats GetPrevElement's step without moving the cursor, with the same swapped
        // local names as GotNextElement. It is false before page 0 or when the slot is empty.
        int newCurPage = _currentElementOnPage;
        int newCurElementOnPage = _currentPage;

        newCurPage--;

        if (newCurPage < 0) {
            newCurPage = _sizeOfPage - 1;
            newCurElementOnPage--;
        }

        if (newCurElementOnPage < 0) {
            return false;
        }

        if (_paginatorDictionary.ContainsKey(newCurElementOnPage) && _paginatorDictionary[newCurElementOnPage].Count > newCurPage) {
            return true;
        }

        return false;
    }

    public void Clear() {
        _paginatorDictionary = new Dictionary<int, List<T>>();
        _currentPage = 0;
        _currentElementOnPage = -1;
    }

    private void rebuildDictionary(int oldPageSize, int newPageSize) {
        if (oldPageSize == newPageSize || _paginatorDictionary == null) {
            return;
        }

        Dictionary<int, List<T>> newDic = new Dictionary<int, List<T>>();

        // Pages are flattened in order and re-split from page 0. For example, 7 items going from
        // size 3 to size 4 become pages of 4 and 3.
        List<T> fullList = getFullList();

        int pageCount = (fullList.Count + newPageSize - 1) / newPageSize;
        for (int i = 0; i < pageCount; i++) {
            newDic.Add(i, fullList.GetRange(i * newPageSize, Mathf.Min(newPageSize, fullList.Count - i * newPageSize)));
        }

        _paginatorDictionary = newDic;
    }

    private List<T> getFullList() {
        List<T> list = new List<T>();

        // This reads keys 0..Count-1 in order, which relies on the pages being contiguous.
        for (int i = 0; i < _paginatorDictionary.Count; i++) {
            list.AddRange(_paginatorDictionary[i]);
        }

        return list;
    }
}
