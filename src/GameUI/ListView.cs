/*
 * A ScrollRect that keeps one item view per data entry, treats the item under the viewport as the
 * selected index, and animates that item into place when the user stops dragging. UpdateItems
 * grows or trims the item list to match the data, rebuilds layout, assigns data and jumps to an
 * item. Scroll events then recompute the selection from the normalized position and the direction
 * of travel. Drag and scrollbar calls toggle Scrolling, which cancels a running focus when it
 * starts and launches a focus coroutine on ApplicationContext's runner when it ends. Subclasses
 * supply the focus duration and may hook attach, detach, clicks and item changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Core;

namespace GameUI {
    /// <summary>
    /// Awake reads the item prefab path from this component, and the selection logic reads
    /// ItemSwitchFactor from it, so it must sit on the same object.
    /// </summary>
    [RequireComponent(typeof(ListViewConfig))]
    public abstract class ListView<I, D> : ScrollRect where I : MonoBehaviour, IListItemView<D> {
        /// <summary>
        /// In OnScroll, RHT means the normalized position fell below its value at scroll start. In
        /// the focusing coroutine, RHT means the anchored position is increasing. LFT is the
        /// opposite in both cases.
        /// </summary>
        private enum MoveDir {
			UNKNOWN,
			LFT,
			RHT
		}
		
        private List<I> _items = new List<I>();
        private ListViewConfig _config;
		private UnityEngine.Object _prefab;
        /// <summary>
        /// -1 means no selection; writes go through ItemIndex so that change notifications fire.
        /// </summary>
        private int _itemIndex = -1;
        /// <summary>
        /// Counts overlapping drags so that Scrolling turns off only when the last one ends.
        /// </summary>
        private int _touchCount;
		private bool _scrolling;
		/// <summary>
		/// Handle of the running focus animation; it is null when idle, which is what Focusing
		/// reports.
		/// </summary>
		private Coroutine _focusing;
		/// <summary>
		/// Clamped normalized position captured when scrolling starts; OnScroll measures drag
		/// direction against it.
		/// </summary>
		private float _xpos;
		private float _ypos;
		private MoveDir _xMoveDir;
		private MoveDir _yMoveDir;
		
        public Action onSelectedItemChanged { get; set; }
        public Action onFocusLaunched { get; set; }
        public Action onFocusFinished { get; set; }
        public Action onFocusCanceled { get; set; }
        public Action onScrollLaunched { get; set; }
        public Action onScrollFinished { get; set; }
        /// <summary>
        /// Returns a copy, so changes to the returned list don't affect the view.
        /// </summary>
        public List<I> Items {
            get { return new List<I>(_items); }
        }
        public int SelectedItemIndex {
            get { return ItemIndex; }
        }
        public bool Scrolling {
			get { return _scrolling; }
			// Fires the launch or finish hook only on an actual change, so repeated assignments of
			// the same value are ignored.
			private set {
				if (_scrolling!=value) {
					_scrolling = value;
					if (_scrolling) {
						OnScrollLaunched();
					} else {
						OnScrollFinished();
					}
				}
			}
		}
        public bool Focusing {
			get { return _focusing!=null; }
		}

        protected ListView() {
        }

        public void UpdateItems(List<D> data) {
            UpdateItems(data, -1);
        }

        /// <summary>
        /// Example: with 3 data entries, itemIndex 7 is clamped to 2 and -5 becomes -1.
        /// </summary>
        public void UpdateItems(List<D> data, int itemIndex) {
            if (itemIndex<-1 || itemIndex>data.Count-1) {
                itemIndex = Mathf.Clamp(itemIndex, -1, data.Count-1);
            }

            int itemCount = _items.Count;
            // Existing items are reused in order, and only the difference is created or destroyed,
            // always at the end of the list.
            if (itemCount<data.Count) {
                for (int i=itemCount; i<data.Count; ++i) {
                    I item = CreateItem();
                    AttachItem(item);
                    _items.Add(item);
                }
            } else if (itemCount>data.Count) {
                // Example: 5 items and 2 entries removes the last three, detaching each one before
                // destroying it.
                for (int i=itemCount; i>data.Count; --i) {
                    I item = _items[_items.Count-1];
                    _items.Remove(item);
                    DetachItem(item);
                    RemoveItem(item);
                }
            }
            itemCount = _items.Count;

			// Force the rebuild of the layout to apply elements
			// changes and make them visually settled on their 
			// places.
			LayoutRebuilder.ForceRebuildLayoutImmediate(this.content);
			
            for (int i=0; i<itemCount; ++i) {
                I item = _items[i];
                item.Data = data[i];
            }

            if (itemCount>0) {
                // With no requested index, an old selection past the new end moves to the last
                // item, and no selection (-1) picks the first. Otherwise itemIndex stays -1, which
                // FocusOn ignores, so the position and selection are kept.
                if (itemIndex==-1) {
                    if (SelectedItemIndex>=itemCount) {
                        itemIndex = itemCount-1;
                    } else if (SelectedItemIndex==itemIndex) {
                        itemIndex = 0;
                    }
                }
                // Unless a drag is active, this jumps without animation, which also recomputes the
                // selected index from the new position.
                FocusOn(itemIndex, false);
            } else {
                if (Focusing) {
                    CancelFocusing();
                }
                // With no items, the selection is cleared through the setter so that listeners are
                // notified.
                ItemIndex = -1;
            }
			
			SnapScrollUpdate();
            OnItemsChanged();
        }

		private void SnapScrollUpdate () {
		}

        public void Clear() {
            UpdateItems(new List<D>());
        }

        public void FocusOn(int itemIndex, bool animated) {
            // Does nothing during a user drag, and for any out-of-range index including -1.
            if (itemIndex<0 || itemIndex>=_items.Count ||
                Scrolling) {
                return;
            }
            
            float time = 0;
            // Offset from the item's centre to this view's centre, in world space.
            Vector2 distance = GetWorldSpaceDistance(GetComponent<RectTransform>(), _items[itemIndex].GetComponent<RectTransform>());
            // Axes the ScrollRect can't scroll are zeroed, so focus moves only along enabled
            // directions.
            distance = new Vector2(horizontal?distance.x:0, vertical?distance.y:0);
            
            Vector2 from = content.anchoredPosition;
            // The world offset is converted with the content's inverse transform before it is
            // added to the anchored position.
            Vector2 to = content.anchoredPosition + (Vector2)content.transform.InverseTransformVector(distance);
            
            if (animated) {
                // The duration comes from the subclass; a non-animated focus uses 0, which the
                // Vector2 overload treats as an instant jump.
                time = ComputeFocusTime(from, to);
            }
            FocusOn(to, time);
        }
        
        protected override void Awake() {
            base.Awake();
            
            _config = GetComponent<ListViewConfig>();
			_prefab = Resources.Load(_config.PrefabPath);
        }

        private int ItemIndex {
            get { return _itemIndex; }
            set {
                if (_itemIndex!=value) {
                    _itemIndex = value;
                    OnSelectedItemChanged();
                }
            }
        }
        protected ListViewConfig Config {
            get { return _config; }
        }
        
        private I CreateItem() {
			I item = ((GameObject)Instantiate(_prefab)).GetComponent<I>();
            // Passing false for worldPositionStays keeps the prefab's local layout values under
            // the content.
            item.transform.SetParent(content.transform, false);
			// These handlers are removed again in RemoveItem before the item is destroyed.
			item.onClick += OnItemClick;
			item.onDoubleClick += OnItemDoubleClick;

            return item;
        }
        
        private void RemoveItem(I item) {
            item.onClick -= OnItemClick;
            item.onDoubleClick -= OnItemDoubleClick;
            Destroy(item.gameObject);
        }
        
        /// <summary>
        /// Treats the content as a grid whose column and row counts are the content size divided by
        /// the first item's size. It maps the clamped normalized position to a cell.
        /// </summary>
        private void UpdateSelectedItemIndex() {
            int index = -1;
            int itemCount = _items.Count;
            if (itemCount>0) {
                float xpos = Mathf.Clamp01(horizontalNormalizedPosition);
                float ypos = Mathf.Clamp01(verticalNormalizedPosition);
                // Example: content 1000 wide with items 250 wide gives 4 columns.
                int horCount = (int)Mathf.Round(content.sizeDelta.x / _items[0].Size.x);
                int vertCount = (int)Mathf.Round(content.sizeDelta.y / _items[0].Size.y);

                int hIndex = 0;
                int vIndex = 0;

				// With no known direction, the index switches halfway between items. While moving,
				// ItemSwitchFactor or its complement shifts that point. For example, factor 0.2
				// moving LFT uses shift 0.8, so the switch comes early.
				switch (_xMoveDir) {
					case MoveDir.UNKNOWN: {
						hIndex = ComputeIndex(xpos, horCount, 0.5f);
						break;
					}
					
					case MoveDir.LFT: {
						hIndex = ComputeIndex(xpos, horCount, 1.0f-Config.ItemSwitchFactor);
						break;
					}
					
					case MoveDir.RHT: {
						hIndex = ComputeIndex(xpos, horCount, Config.ItemSwitchFactor);
						break;
					}
				}
				
				switch (_yMoveDir) {
					case MoveDir.UNKNOWN: {
						vIndex = ComputeIndex(ypos, vertCount, 0.5f);
						break;
					}
					
					case MoveDir.LFT: {
						vIndex = ComputeIndex(ypos, vertCount, 1.0f-Config.ItemSwitchFactor);
						break;
					}
					
					case MoveDir.RHT: {
						vIndex = ComputeIndex(ypos, vertCount, Config.ItemSwitchFactor);
						break;
					}
				}
				
                // Vertical normalized position 1 is the top, so vIndex counts rows from the bottom
                // and is flipped here. Example: 1 column, 4 rows and ypos 1 give vIndex 3, row 0,
                // index 0.
                index = ((vertCount-vIndex-1)*horCount) + hIndex;
                // An index past the last item, as in a partial last row, leaves the current
                // selection unchanged.
                if (index>=itemCount) {
                    return;
                }
            } else {
                index = -1;
            }

            ItemIndex = index;
        }
        
        protected Vector2 GetWorldSpaceDistance(RectTransform r1, RectTransform r2) {
            Vector3[] corners1 = new Vector3[4];
            Vector3[] corners2 = new Vector3[4];
            
            r1.GetWorldCorners(corners1);
            r2.GetWorldCorners(corners2);
            
            // Corners 0 and 2 are bottom-left and top-right, so their midpoint is the rect's
            // centre.
            Vector3 pos1 = (corners1[0]+corners1[2])/2;
            Vector3 pos2 = (corners2[0]+corners2[2])/2;
                
            return pos1 - pos2;
        }
        
        private void FocusOn(Vector2 p, float time) {
            // Zero time cancels any animation, places the content directly and recomputes the
            // selection at once.
            if (time==0) {
                if (Focusing) {
                    CancelFocusing();
                }
                content.anchoredPosition = p;
                UpdateSelectedItemIndex();
                return;
            }
            
            // A new target during an animation restarts the coroutine without raising
            // onFocusLaunched again.
            if (Focusing) {
                UpdateFocusing(p, time);
            } else {
                LaunchFocusing(p, time);
            }
        }
        
        private void LaunchFocusing(Vector2 to, float time) {
            // Started on ApplicationContext's coroutine runner, and stopped through the same
            // runner.
            _focusing = ApplicationContext.CoroutineRunner.Start(FocusingCoroutine(to, time));
            OnFocusLaunched();
        }
        
        private void UpdateFocusing(Vector2 to, float time) {
            if (_focusing!=null) {
                ApplicationContext.CoroutineRunner.Stop(_focusing);
            }
            
            _focusing = ApplicationContext.CoroutineRunner.Start(FocusingCoroutine(to, time));            
        }
        
        private void CancelFocusing() {
            ApplicationContext.CoroutineRunner.Stop(_focusing);
            _focusing = null;
            OnFocusCanceled();
        }
		
		private MoveDir ComputeMoveDir (float prevPos, float nextPos) {
			if (nextPos-prevPos>0.0f) {
				return MoveDir.RHT;
			} else if (nextPos-prevPos<0.0f) {
				return MoveDir.LFT;
			}
			return MoveDir.UNKNOWN;
		}
		
        private int ComputeIndex(float nPos, int childCount, float shift) {
            
            // The index is (nPos + step*shift)/step truncated, with step = 1/(childCount-1).
            // Example: 5 items give step 0.25; with shift 0.8, the index goes from k to k+1 once
            // nPos passes k*0.25+0.05, and shift 0.5 rounds to the nearest item. A childCount of 1
            // or less always gives 0.
            return childCount>1 ? (int)((nPos+(1.0f/(childCount-1))*shift) / (1.0f/(childCount-1))) : 0;
        }
        
        /// <summary>
        /// Hooks called when UpdateItems adds an item after creating it, or removes one before
        /// destroying it.
        /// </summary>
        protected virtual void AttachItem(I item) { }
        protected virtual void DetachItem(I item) { }
        
        /// <summary>
        /// Directions are measured against the position captured at scroll start, not against the
        /// previous event.
        /// </summary>
        public virtual void OnScroll(Vector2 value) {
			if (Scrolling) {
				_xMoveDir = ComputeMoveDir(value.x, _xpos);
				_yMoveDir = ComputeMoveDir(value.y, _ypos);
			}
			
			UpdateSelectedItemIndex();
        }

        public override void OnBeginDrag(PointerEventData eventData) {
            // Only the first of overlapping drags starts scrolling.
            _touchCount++;
            if (_touchCount==1) {
                Scrolling = true;
            }
            
            base.OnBeginDrag(eventData);
        }
        
        public override void OnDrag(PointerEventData eventData) {
            base.OnDrag(eventData);
        }

        public override void OnEndDrag(PointerEventData eventData) {
            base.OnEndDrag(eventData);
            // The count drops after base handling, and scrolling ends only when the last drag
            // ends.
            _touchCount--;
            if (_touchCount==0) {
                Scrolling = false;
            }
        }
        
        /// <summary>
        /// Scrollbar interaction sets Scrolling directly, without touching the drag count.
        /// </summary>
        public virtual void OnScrollbarPointerUp() {
            Scrolling = false;
        }
        
        public virtual void OnScrollbarPointerDown() {
            Scrolling = true;
        }
            
        abstract protected float ComputeFocusTime(Vector2 from, Vector2 to);

        protected virtual void OnSelectedItemChanged() {
            if (onSelectedItemChanged!=null) {
                onSelectedItemChanged();
            }
        }

        protected override void OnRectTransformDimensionsChange () {
            base.OnRectTransformDimensionsChange ();
            // Size changes alter the row and column counts, so the selection is recomputed.
            UpdateSelectedItemIndex();
        }

        protected virtual void OnFocusLaunched() {
			if (onFocusLaunched!=null) {
				onFocusLaunched();
			}
		}
		
        protected virtual void OnFocusFinished() {
			// Directions reset so that the next index calculation uses the neutral halfway switch
			// point.
			_xMoveDir = MoveDir.UNKNOWN;
			_yMoveDir = MoveDir.UNKNOWN;
			
			if (onFocusFinished!=null) {
				onFocusFinished();
			}
		}
		
        protected virtual void OnFocusCanceled() {
			_xMoveDir = MoveDir.UNKNOWN;
			_yMoveDir = MoveDir.UNKNOWN;
			
			if (onFocusCanceled!=null) {
				onFocusCanceled();
			}
		}
		
        protected virtual void OnScrollLaunched() {
			// A user scroll overrides a focus animation that is in progress.
			if (Focusing) {
				CancelFocusing();
			}
			SnapScrollUpdate();
			
			_xpos = Mathf.Clamp01(horizontalNormalizedPosition);
			_ypos = Mathf.Clamp01(verticalNormalizedPosition);
			
			_xMoveDir = MoveDir.UNKNOWN;
			_yMoveDir = MoveDir.UNKNOWN;
			
			if (onScrollLaunched!=null) {
				onScrollLaunched();
			}
		}
		
        protected virtual void OnScrollFinished() {
			SnapScrollUpdate();

			// With no selection, nothing is focused and onScrollFinished is not raised.
			if (_itemIndex==-1) {
				return;
			}
			
			_xpos = 0;
			_ypos = 0;
			
			_xMoveDir = MoveDir.UNKNOWN;
			_yMoveDir = MoveDir.UNKNOWN;
			
			if (onScrollFinished!=null) {
				onScrollFinished();
			}
			
			// Animates the selected item to the viewport centre on the scrollable axes, unless a
			// focus is already running.
			if (!Focusing) {
				FocusOn(_itemIndex, true);
			}
		}
		
        protected virtual void OnItemClick(IListItemView<D> item) { }
        protected virtual void OnItemDoubleClick(IListItemView<D> item) { }
        
        protected virtual void OnItemsChanged() { }
        
        private IEnumerator FocusingCoroutine(Vector2 to, float time) {
            float elapsed = 0;
            Vector2 from = content.anchoredPosition;

			// Directions follow the anchored movement, so the selection switch point tracks the
			// animation.
			_xMoveDir = ComputeMoveDir(from.x, to.x);
			_yMoveDir = ComputeMoveDir(from.y, to.y);
			
            do {
                yield return new WaitForEndOfFrame();
                elapsed += Time.deltaTime;
                // Elapsed is capped so the final lerp lands exactly on the target. Example: with
                // time 0.3, an elapsed of 0.32 becomes 0.3, giving factor 1.
                if (elapsed>time) {
                    elapsed = time;
                }
                content.anchoredPosition = Vector2.Lerp(from, to, elapsed/time);
            } while (elapsed<time);
            
            // Cleared before OnFocusFinished, so handlers see Focusing as false and may start a
            // new focus.
            _focusing = null;
            OnFocusFinished();
        }
    }
}
