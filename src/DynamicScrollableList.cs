/*
 * Runs a scroll view over an indexed data set from an IDataProvider while keeping only a bounded
 * number of element views. Init fills the first views, and UpdateDrag then loads more whenever the
 * scroll position runs past either end. LoadMoreData adds a new view or recycles the one at the
 * opposite end and rebinds it to the next index. DragPositionUpdate then shifts the content by one
 * element so visible items stay put, and it adds the same shift to _delta. OnDrag uses _delta to
 * keep pointer tracking continuous. In horizontal mode, optional coroutines snap to a cell and
 * report the selected element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameUI;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(DynamicScrollableListData))]
public class DynamicScrollableList : ScrollRect, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    public Action<BaseListElement> onChangeSelectedElement;
    public Action<BaseListElement> onItemDoubleClicked;
    public Action onBeginDrag;
    public Action onEndDrag;
    public Action<float, float> onScroll;
    
    protected DynamicScrollableListData _dynListData;
    private IDataProvider _dataProvider;
    /// <summary>
    /// While true, OnValueChanged ignores position changes that this class makes itself.
    /// </summary>
    private bool _dontUpdateScroll;
    /// <summary>
    /// Accumulated offset of content shifts, in pointer units, added to pointer positions during a
    /// drag; OnBeginDrag resets it.
    /// </summary>
    protected Vector2 _delta;

    protected Vector2 _elementSize = Vector2.one;
    private Vector2 _contentSize;
    /// <summary>
    /// Set during an external scrollbar drag; LoadMoreData then only accepts indices inside the
    /// counted window.
    /// </summary>
    private bool _dontLoadMore;
    /// <summary>
    /// Pool of deactivated views that Clear fills and AddElement draws from before instantiating.
    /// </summary>
    private readonly List<BaseListElement> _prefabsUnused = new List<BaseListElement>();

    /// <summary>
    /// Data index bound to the first content child after the last UpdateDrag that loaded something.
    /// </summary>
    protected int _currentDataPosition;
    protected Vector2 _rectSize;

    protected int _visibleElementsCount;
    /// <summary>
    /// _dataIndexFirst and _dataCount define the window of data indices counted as loaded.
    /// Scrollbar size and the "has more" indicators derive from it, and LoadMoreData trims it to
    /// ScrollBarMaxElementsCount.
    /// </summary>
    private int _dataIndexFirst;
    private int _dataCount;
    /// <summary>
    /// Last cell reported through onChangeSelectedElement, with -1 meaning none, so each selection
    /// is reported once.
    /// </summary>
    private int _oldSelectedElement = -1;
    private bool _activeDrag;

    /// <summary>
    /// Velocity that Update writes back on the next frame, then clears.
    /// </summary>
    private Vector2 _velocitySaved = Vector2.zero;
    private float _epsilon = 0.00005f;
    /// <summary>
    /// Handle of whichever coroutine StartAnimation last started, either click or step animation.
    /// </summary>
    private Coroutine _animateStepSelection;

    private float _lastItemClickedTime;
    private bool _animating;

    public BaseListElement ElementPrefab
    {
        get
        {
            return _dynListData.ElementPrefab;
        }  
        set
        {
            _dynListData.ElementPrefab = value;
        }
    }

    public Vector2 ElementSize
    {
        get {
            return _elementSize;
        }
        // Each axis is kept at least 1, because later code divides by ElementSize. For example, a
        // 500-high viewport with 120-high elements gives ceil(4.17)+1 = 6 views. The horizontal
        // formula adds 2 and overrides the vertical result when both axes scroll.
        private set {
            _elementSize = value;
            _elementSize.x = Mathf.Max(_elementSize.x, 1.0f);
            _elementSize.y = Mathf.Max(_elementSize.y, 1.0f);
            if ( _rectSize.y > 0 && vertical ) {
                _visibleElementsCount = Mathf.CeilToInt(_rectSize.y / _elementSize.y) + 1;
            }
            if ( _rectSize.x > 0 && horizontal ) {
                _visibleElementsCount = Mathf.CeilToInt(_rectSize.x / _elementSize.x) + 2;
            }
        }
    }

    protected override void Awake() {
        _oldSelectedElement = -1;
        _dynListData = GetComponent<DynamicScrollableListData>();
        ElementsPrefabsUsed = new List<BaseListElement>();
        base.Awake();
    }

    public override void SetLayoutVertical() {
        base.SetLayoutVertical();
        if ( content.childCount >= 1 && vertical ) {
            // Average child size; the vector is divided by the child count, so both axes are
            // averaged.
            ElementSize = content.rect.size / content.childCount;
        }
    }

    public override void SetLayoutHorizontal() {
        base.SetLayoutHorizontal();
        if( content.childCount >= 1 && horizontal ) {
            ElementSize = content.rect.size / content.childCount;
        }
    }

    protected override void OnRectTransformDimensionsChange() {
        base.OnRectTransformDimensionsChange();
        // Only the cached size changes here; the visible count is recomputed the next time
        // ElementSize is assigned.
        _rectSize = (transform as RectTransform).rect.size;
    }

    /// <summary>
    /// Runs only while no views exist and the provider has index 0. It then requests one load per
    /// missing visible view and resets to the start with position updates suppressed.
    /// </summary>
    private void Init() {
        if( ElementsPrefabsUsed.Count == 0 ) {
            if ( _dataProvider.IsDataPresent(0) ) {
                AddElement(_dataProvider.GetData(0));
            } else {
                return;
            }
        } else {
            return;
        }

        for ( int i = _dataCount; i < _visibleElementsCount; i++ ) {
            LoadMoreData(false);
        }

        _dontUpdateScroll = true;
        content.anchoredPosition = Vector2.zero;
        normalizedPosition = Vector2.one;
        _dontUpdateScroll = false;
    }

    public void Clear(bool clearDataProvider = true) {
        if ( ElementsPrefabsUsed != null ) {
            // Used views go back to the pool under the list itself, deactivated, so content holds
            // no children afterwards. Passing false keeps the provider, as OnDataUpdated does
            // before refilling.
            _prefabsUnused.AddRange(ElementsPrefabsUsed);
            _prefabsUnused.ForEach(pr => {
                pr.transform.SetParent(transform);
                pr.gameObject.SetActive(false);
            });
            ElementsPrefabsUsed.Clear();
        }

        _dataIndexFirst = 0;
        _dataCount = 0;
        _currentDataPosition = 0;

        if ( _dynListData != null && _dynListData.VerticalScrollbar != null ) {
            _dynListData.VerticalScrollbar.gameObject.SetActive(false);
        }
        
        if ( _dynListData != null && _dynListData.HorizontalScrollbar != null ) {
            _dynListData.HorizontalScrollbar.gameObject.SetActive(false);
        }
        if ( clearDataProvider ) {
            _dataProvider = null;
        }

        velocity = Vector2.zero;
        normalizedPosition = Vector2.one;

        if ( _animateStepSelection != null ) {
            StopCoroutine(_animateStepSelection);
            _animating = false;
        }
        _animateStepSelection = null;
        _oldSelectedElement = -1;
    }

    protected override void Start() {
        base.Start();

        // Element size comes from the prefab's rect until a layout pass supplies the average child
        // size.
        ElementSize = (_dynListData.ElementPrefab.transform as RectTransform).rect.size;

        _rectSize = (transform as RectTransform).rect.size;
        // The visible count starts at 1 and grows only when a layout pass assigns ElementSize
        // again.
        _visibleElementsCount = 1;

        if ( _dynListData.LoadingLowerElements != null ) {
            _dynListData.LoadingLowerElements.SetActive(false);
        }

        if ( _dynListData.LoadingUpperElements != null ) {
            _dynListData.LoadingUpperElements.SetActive(false);
        }

        if ( _dynListData.HaveUpperElements != null ) {
            _dynListData.HaveUpperElements.SetActive(false);
        }

        if ( _dynListData.HaveLowerElements != null ) {
            _dynListData.HaveLowerElements.SetActive(false);
        }

        if( _dynListData.VerticalScrollbar != null ) {
            _dynListData.VerticalScrollbar.SetScrollableList(this);
        }

        // A provider attached before Start is initialized here; afterwards, filling happens
        // through the data-updated callback.
        if ( _dataProvider != null) {
            Init();
        }
    }

    public void AttachDataProvider(IDataProvider dataProvider) {
        _dataProvider = dataProvider;
        IDataProvider provider = dataProvider;
        // The closure captures this provider, so callbacks from a provider that has since been
        // replaced do nothing.
        _dataProvider.RegisterDataUpdatedCallback( () => {
            if ( _dataProvider == provider ) {
                OnDataUpdated();
            }
        } );
    }

    /// <summary>
    /// Both indicators must be assigned. They show whether the provider has data just before or
    /// just after the counted window. First and last flags follow ElementsPrefabsUsed insertion
    /// order.
    /// </summary>
    private void UpdateHasElements() {
        if ( _dynListData.HaveUpperElements != null && _dynListData.HaveLowerElements != null ) {
            _dynListData.HaveUpperElements.gameObject.SetActive(_dataProvider.IsDataPresent(_dataIndexFirst - 1));
            _dynListData.HaveLowerElements.gameObject.SetActive(_dataProvider.IsDataPresent(_dataIndexFirst + _dataCount));
        }

        foreach ( var element in ElementsPrefabsUsed ) {
            element.IsFirst = false;
            element.IsLast = false;
        }

        if ( ElementsPrefabsUsed.Count > 0 ) {
            ElementsPrefabsUsed[0].IsFirst = true;
            ElementsPrefabsUsed[ElementsPrefabsUsed.Count - 1].IsLast = true;
        }

        StartAnimation(AnimateStepSelection());
    }

    public void OnDataUpdated() {
        Clear(false);
        Init();
    }

    /// <summary>
    /// While nothing is counted, this only tries to add index 0. Otherwise it loads as needed and
    /// sets each scrollbar to 1 minus offset / scroll range. For example, with 20 elements 50 high
    /// in a 300 viewport, the range is 700, so an offset of 350 gives 0.5.
    /// </summary>
    public void OnValueChanged(Vector2 newVal) {
        if (_dataCount == 0) {
            if (_dataProvider == null) {
                return;
            }
            BaseListElementData data = _dataProvider.GetData( 0 );
            if (data != null) {
                AddElement( data );
            }
            return;
        }

        if ( _dontUpdateScroll ) {
            return;
        }
        UpdateDrag();
        var localPos = (ElementSize * (_currentDataPosition - _dataIndexFirst) + (content.transform as RectTransform).anchoredPosition);
        if( _dynListData.VerticalScrollbar != null ) {
            _dynListData.VerticalScrollbar.value = 1.0f - (localPos.y / (_dataCount * ElementSize.y - _rectSize.y));
        }
        if( _dynListData.HorizontalScrollbar != null ) {
            _dynListData.HorizontalScrollbar.value = 1.0f - (localPos.x / (_dataCount * ElementSize.x - _rectSize.x));
        }
    }

    #region Register virtual drag events

    public override void OnDrag( PointerEventData eventData ) {
        Vector2 startPostion = eventData.position;

        // since the layout is scaled
        float localScaleFactorX = transform.lossyScale.x / Game.Core.MenuContext.CoreGameUI.UIRoot.transform.lossyScale.x;
        float localScaleFactorY =transform.lossyScale.y / Game.Core.MenuContext.CoreGameUI.UIRoot.transform.lossyScale.y;
        // Content jumps made by DragPositionUpdate would otherwise make the base ScrollRect, which
        // measures from the drag start, pull the content back.
        eventData.position = startPostion + new Vector2( _delta.x * localScaleFactorX, _delta.y * localScaleFactorY );
        base.OnDrag( eventData );
        if (onScroll != null) {
            onScroll(horizontalNormalizedPosition, verticalNormalizedPosition);
        }
    }

    public override void OnBeginDrag( PointerEventData eventData ) {
        if ( onBeginDrag != null ) {
            onBeginDrag();
        }
        _activeDrag = true;
        // The base drag records a fresh start position here, so earlier shifts must no longer be
        // added.
        _delta = Vector2.zero;
        base.OnBeginDrag( eventData );
        // While _activeDrag is true, the step animation only reports selection changes and does
        // not move the view.
        StartAnimation(AnimateStepSelection());
    }

    public override void OnEndDrag( PointerEventData eventData ) {
        base.OnEndDrag( eventData );
        // Update writes this velocity back on the next frame.
        _velocitySaved = velocity;
        _activeDrag = false;
        if ( onEndDrag != null ) {
            onEndDrag();
        }
    }

    #endregion

    #region Register external drag start-end events

    public void OnScrollBeginDrag( PointerEventData eventData ) {
        _dontLoadMore = true;
    }

    public void OnScrollValueChanged(float val) {
        if(_dynListData == null)
            return;
        // This is the gap between the content offset the scrollbar value asks for and the current
        // offset. Dividing it by the scroll length of the used views turns it into a normalized
        // step.
        var oldValue = (ElementSize * _dataCount - _rectSize) * (1.0f - _dynListData.VerticalScrollbar.value) - ElementSize * ( _currentDataPosition - _dataIndexFirst) - (content.transform as RectTransform ).anchoredPosition;
        Vector2 dragValue;
        if ( vertical ) {
            dragValue = new Vector2(0.0f, oldValue.y / (ElementsPrefabsUsed.Count * ElementSize.y - _rectSize.y));
        } else {
            dragValue.x = oldValue.x / (ElementsPrefabsUsed.Count * ElementSize.x - _rectSize.x);
            dragValue.y = 0;
        }

        // Suppressed so OnValueChanged does not write the scrollbar back while it is being
        // dragged.
        _dontUpdateScroll = true;
        normalizedPosition -= dragValue;
        UpdateDrag();
        _dontUpdateScroll = false;
    }

    public void OnScrollEndDrag( PointerEventData eventData ) {
        _dontLoadMore = false;
    }

    #endregion

    public int CurrentDataPosition() {
        // The current content offset is rounded to whole elements. For example, with a base of 10,
        // anchored y of 125 and height 50, this gives 10 + RoundToInt(2.5) = 12, since Mathf
        // rounds halves to even.
        return _currentDataPosition + Mathf.RoundToInt((content.transform as RectTransform).anchoredPosition.y / ElementSize.y);
    }

    public void ScrollElements( int Count ) {
        (content.transform as RectTransform).anchoredPosition += new Vector2(0.0f, 1.0f) * ElementSize.y * Count;
        UpdateDrag();
    }

    public bool AddElement(BaseListElementData elementData, bool start = false) {        
        bool added = false;
        // The window grows even when no view is created. The return value tells LoadMoreData
        // whether a new view now sits at the requested end.
        _dataCount++;
        if( start ) {
            _dataIndexFirst--;
        }
        // A visible count of zero lets views be created without limit.
        if( ElementsPrefabsUsed.Count < _visibleElementsCount || _visibleElementsCount == 0 ) {
            BaseListElement newElement = null;
            if (_prefabsUnused.Count == 0) {
                newElement = Instantiate(_dynListData.ElementPrefab);
                if (_dynListData.UseStepsSelection) {
                    // Only newly instantiated views get the Button, and pooled views keep theirs,
                    // so each view has one click listener.
                    var btn = newElement.gameObject.AddComponent<Button>();
                    btn.onClick.AddListener(OnItemCliked);
                }
            } else {
                newElement = _prefabsUnused[0];
                _prefabsUnused.RemoveAt(0);
            }
            newElement.transform.SetParent(content, false);
            newElement.Replicate(elementData);

            newElement.name = newElement.name.SafeRemoveCloneSubstring();
            // The name ends with the data index once any clone suffix is stripped.
            newElement.name += elementData.index;

            newElement.gameObject.SetActive(true);
            if (start) {
                newElement.transform.SetAsFirstSibling();
            } else {
                newElement.transform.SetAsLastSibling();
            }

            ElementsPrefabsUsed.Add(newElement);
            if (enabled) {
                // The layout is rebuilt immediately so _contentSize reflects the new child; a
                // disabled list recalculates in OnEnable instead.
                RecalcContentSize();
            }
            added = true;
        }

        if( _dynListData.VerticalScrollbar != null ) {
            _dynListData.VerticalScrollbar.gameObject.SetActive(_contentSize.y > _rectSize.y);
            // The thumb is the viewport's share of the whole window, never below 0.1.
            _dynListData.VerticalScrollbar.size = Mathf.Max(_rectSize.y / (_dataCount * ElementSize.y), 0.1f);
        }
        UpdateHasElements();
        
        return added;
    }

    public List<BaseListElement> ElementsPrefabsUsed { get; private set; }

    /// <summary>
    /// Moves content by one element length toward sign, so a view recycled to the other end does
    /// not make visible items jump. _delta records the same move, scaled by the UI root's factor.
    /// </summary>
    public void DragPositionUpdate(float sign) {
        if ( _visibleElementsCount == 0 ) {
            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
        }
        float scaleFactor = Game.Core.MenuContext.CoreGameUI.UIRoot.ScaleFactor;

        if ( vertical ) {
            var scale = ElementSize.y;
            _delta.y -= scale * sign * scaleFactor;
            content.anchoredPosition -= new Vector2(0f, 1f) * scale * sign;
        } else {
            var scale = ElementSize.x;
            _delta.x += scale * sign * scaleFactor;
            content.anchoredPosition += new Vector2(1f, 0f) * scale * sign;
        }
    }

    private void RecalcContentSize() {
        // The forced rebuild makes content's rect include children added this frame before its
        // size is cached.
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
        _contentSize = (content.transform as RectTransform).rect.size;
    }

    protected override void OnEnable() {
        base.OnEnable();
        RecalcContentSize();
        UpdateDrag();
    }

    private void OnItemCliked() {
        // A second click within UIUtils.DoubleClickTime counts as a double click only while no
        // animation runs; otherwise the view scrolls to the clicked item.
        if ( (Time.time - _lastItemClickedTime < UIUtils.DoubleClickTime) && !_animating) {            
            OnItemDoubleClicked();

        } else {
            StartAnimation(AnimateItemClicked(EventSystem.current.currentSelectedGameObject));
        }
        // The time is stored on every click, so a third quick click can also count as a double
        // click.
        _lastItemClickedTime = Time.time;
    }

    private void OnItemDoubleClicked() {
        if ( onItemDoubleClicked != null ) {
            var listElem = EventSystem.current.currentSelectedGameObject.GetComponent<BaseListElement>();
            if ( listElem != null ) {
                onItemDoubleClicked(listElem);
            }
        }
    }

    /// <summary>
    /// Each frame eases horizontally toward the clicked item and reports its cell. For example,
    /// with 4 children and width 400, cells are 100 wide. An item at x 200 targets 200/300 ≈ 0.667
    /// and is cell int(2.5) = 2. The loop ends within _epsilon of the target.
    /// </summary>
    private IEnumerator AnimateItemClicked( GameObject item ) {
        _animating = true;
        while ( true ) {
            RectTransform contentRect = content.GetComponent<RectTransform>();
            float childCellSize = contentRect.sizeDelta.x;
            int currentCell = 0;
            float normPosition = 0;
            if ( content.childCount > 1 ) {
                childCellSize = contentRect.sizeDelta.x / (content.childCount);
                normPosition = item.transform.localPosition.x / (contentRect.sizeDelta.x - childCellSize);
                currentCell = (int) (item.transform.localPosition.x / childCellSize + 0.5f);
            }
            horizontalNormalizedPosition = Mathf.Clamp01(Mathf.Lerp(horizontalNormalizedPosition, normPosition, Time.deltaTime * 5f));
            if (onScroll != null) {
                onScroll(horizontalNormalizedPosition, verticalNormalizedPosition);
            }
            if (_oldSelectedElement != currentCell) {
                if ( onChangeSelectedElement != null && currentCell >= 0 && currentCell < ElementsPrefabsUsed.Count ) {
                    onChangeSelectedElement(ElementsPrefabsUsed[currentCell]);
                }
                _oldSelectedElement = currentCell;
            }
            if (Mathf.Abs(horizontalNormalizedPosition - normPosition) <= _epsilon) {
                break;
            }
            yield return null;
        }
        _animating = false;
    }

    /// <summary>
    /// Snaps to the nearest of childCount-1 steps. For example, width 400 with 5 children gives a
    /// step of 100. Position 0.37 gives int(1.48+0.5) = 1, so the target is 0.25. It exits at once
    /// without step selection, and otherwise only after a drag ends and settles.
    /// </summary>
    private IEnumerator AnimateStepSelection() {
        _animating = true;

        while ( true ) {
            if ( _dynListData.UseStepsSelection ) {
                
                RectTransform contentRect = content.GetComponent<RectTransform>();

                float childCellSize = contentRect.sizeDelta.x;
                int currentCell = 0;
                if ( content.childCount > 1 ) {
                    childCellSize = contentRect.sizeDelta.x / (content.childCount - 1);
                    currentCell = (int) (contentRect.sizeDelta.x * horizontalNormalizedPosition / childCellSize + 0.5f);
                }

                float normPosition = currentCell * childCellSize / contentRect.sizeDelta.x;

                if ( !_activeDrag ) {
                    horizontalNormalizedPosition = Mathf.Lerp(horizontalNormalizedPosition, normPosition, Time.deltaTime * 5f);
                    if (onScroll != null) {
                        onScroll(horizontalNormalizedPosition, verticalNormalizedPosition);
                    }
                }

                if ( _oldSelectedElement != currentCell ) {
                    if ( onChangeSelectedElement != null && currentCell >= 0 && currentCell < ElementsPrefabsUsed.Count ) {
                        onChangeSelectedElement(ElementsPrefabsUsed[currentCell]);
                    }
                    _oldSelectedElement = currentCell;
                }

                if ( !_activeDrag && Mathf.Abs(horizontalNormalizedPosition - normPosition) <= _epsilon ) {
                    break;
                }
            } else {
                break;
            }
            yield return null;
        }
        _animating = false;
    }

    /// <summary>
    /// Only one animation runs at a time. A coroutine cannot start on an inactive object, so none
    /// is started then.
    /// </summary>
    private void StartAnimation(IEnumerator newCoroutine) {
        if ( _animateStepSelection != null ) {
            StopCoroutine(_animateStepSelection);
            _animating = false;
        }
        if ( gameObject.activeInHierarchy ) {
            _animateStepSelection = StartCoroutine(newCoroutine);
        }
    }

    public virtual void Update() {
        // A content size that differs from the size cached at the last rebuild triggers loading
        // for the new layout.
        if ( _contentSize != (content.transform as RectTransform).rect.size ) {
            UpdateDrag();
        }
        if ( _velocitySaved.sqrMagnitude > Mathf.Epsilon ) {
            velocity = _velocitySaved;
            _velocitySaved = Vector2.zero;
        }
    }

    private void OnLoadingFinished() {
        if ( _dynListData.LoadingLowerElements != null ) {
            _dynListData.LoadingLowerElements.SetActive(false);
        }
        if ( _dynListData.LoadingUpperElements != null ) {
            _dynListData.LoadingUpperElements.SetActive(false);
        }
    }

    /// <summary>
    /// With start true, this extends before the first child; otherwise it extends after the last.
    /// The child at the opposite end is recycled. For example, children bound to 5..10 appending
    /// give index 11, and the child holding 5 is rebound to 11 and moved last. A false return means
    /// nothing was placed and stops UpdateDrag's loop.
    /// </summary>
    private bool LoadMoreData(bool start) {
        if (content.childCount == 0) {
            return false;
        }

        int elementIndex = 0;
        int newLastIndex = start ? content.childCount - 1 : 0;
        if (start) {
            elementIndex = content.GetChild(0).GetComponent<BaseListElement>().ElementData.index - 1;
        } else {
            elementIndex = content.GetChild(content.childCount - 1).GetComponent<BaseListElement>().ElementData.index + 1;
        }

        // Make smooth scroll (load new existing elements limited to visible range)
        if ( _dontLoadMore ) {
            if ( elementIndex < _dataIndexFirst || elementIndex > _dataIndexFirst + _dataCount - 1 ) {
                return false;
            }
        }

        var newData = _dataProvider.GetData( elementIndex );
        if (newData == null) {
            // When data is missing, the provider may start loading and later call
            // OnLoadingFinished. The saved velocity is dropped so the fling does not resume into
            // an empty area.
            if ( _dataProvider.TryToLoadMoreData(start? -1 : 1, elementIndex, OnLoadingFinished)) {
                if ( _dynListData.LoadingLowerElements != null ) {
                    _dynListData.LoadingLowerElements.SetActive(start);
                }
                if ( _dynListData.LoadingUpperElements != null ) {
                    _dynListData.LoadingUpperElements.SetActive(!start);
                }
                _velocitySaved = Vector2.zero;
            }
            return false;
        }

        if ( newData.index < _dataIndexFirst || newData.index > _dataIndexFirst + _dataCount - 1 ) {
            if ( AddElement( newData, start ) ) {
                // The newly added view already sits at the requested end, so it is rebound instead
                // of a recycled one.
                newLastIndex = !start ? content.childCount - 1 : 0;
            }
        }

        content.GetChild(newLastIndex).GetComponent<BaseListElement>().Replicate(newData);
        if ( start ) {
            content.GetChild(newLastIndex).SetAsFirstSibling();
        } else {
            content.GetChild(newLastIndex).SetAsLastSibling();
        }

        // remove elements when need
        if (_dataCount > _dynListData.ScrollBarMaxElementsCount) {
            // Only appending moves the window start forward; prepending already decremented it in
            // AddElement.
            if ( !start ) {
                _dataIndexFirst++;
            }
            _dataCount--;
        }

        DragPositionUpdate(start ? -1 : 1);
        return true;
    }

    public virtual void UpdateDrag() {
        if ( _dataProvider == null ) {
            return;
        }

        _velocitySaved = velocity;

        bool needMore;
        int start = 0;
        float localPos = 0;
        if ( vertical ) {
            // localPos is the normalized scroll position: below 0 means past the end, and above 1
            // means past the start.
            localPos = 1 - content.anchoredPosition.y / (content.rect.size.y - _rectSize.y);
        } else {
            localPos = content.anchoredPosition.x / (content.rect.size.x - _rectSize.x);
        }

        // load much more elements, if needed 
        int countMax = 100;
        bool updated = false;
        do {
            needMore = false;
            // Content smaller than the viewport forces loading at the end first, then at the
            // start.
            bool noElements = vertical ? content.rect.size.y < _rectSize.y : content.rect.size.x < _rectSize.x;
            if ( noElements ) {
                localPos = 0;
                start = -1;
            }
            
            if ( localPos < 0 || start < 0 || noElements ) {
                needMore = LoadMoreData(false);
                start = -1;
            }

            if ( !needMore ) {
                if ( localPos > 1 || start > 0 || noElements ) {
                    needMore = LoadMoreData(true);
                    start = 1;
                }
            }

            if ( needMore && !noElements ) {
                if ( vertical ) {
                    localPos = 1 - content.anchoredPosition.y / (content.rect.size.y - _rectSize.y);
                } else {
                    localPos = content.anchoredPosition.x / (content.rect.size.x - _rectSize.x);
                }
                // After a load, the position is recomputed, and it is clamped when it crossed to
                // the opposite side, so the loop does not then load at the other end.
                if ( localPos * start < 0 ) {
                    localPos = Mathf.Clamp01(localPos);
                }
                start = 0;
            }

            if ( needMore ) {
                updated = needMore;
            }

            countMax--;
            if ( countMax < 0 ) {
                break;
            }
        } while ( needMore);

        if ( updated ) {
            _currentDataPosition = content.GetChild(0).GetComponent<BaseListElement>().ElementData.index;
            // The velocity read on entry is written back only when its magnitude is above 1.
            if ( _velocitySaved.sqrMagnitude > 1.0f) {
                velocity = _velocitySaved;
            }
        }
    }
}
