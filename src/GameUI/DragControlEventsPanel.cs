/*
 * Turns pointer events passed to its public handlers into gesture callbacks: click, double tap,
 * swipe, drag deltas, zoom and two-finger rotation (reported through onPinch). Zoom comes from
 * either the distance between two fingers or the mouse wheel. OnPointerDown records the start
 * position, the start time and the two-finger distance baseline, and OnPointerUp and OnDrag later
 * compare against these. OnBeginDrag and OnEndDrag keep a counter of open drags, which switches
 * Dragging and fires its start and finish callbacks. Two-finger data is read from Input.touches,
 * not from the event itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace GameUI
{
   public class DragControlEventsPanel : MonoBehaviour
   {
      #region PublicFields
      /// <summary>
      /// Инвертировать направление зума.
      /// </summary>
      public bool invertZoom = true;

      /// <summary>
      /// true Указывает, что колёсико мыши надо использовать для зума/увеличения.
      /// </summary>
      public bool useScrollWheel = true;

      /// <summary>
      /// Количество приближения от колёсиком мыши.
      /// </summary>
      public float scrolWheelSpeed = 10;

      /// <summary>
      /// Множитель скорости поворота двумя пальцами.
      /// </summary>
      public float rotateSpeed = 1;

      /// <summary>
      /// Минимальное расстояние свайпа в долях экрана.
      /// </summary>
      public float swipeMinDistancePercent = 0.05f;

      /// <summary>
      /// Максимальное расстояние свайпа в долях экрана.
      /// </summary>
      public float swipeMaxDistancePercent = 0.2f;

      /// <summary>
      /// Максимальное время свайпа.
      /// </summary>
      public float swipeMaxTime = 1;

      /// <summary>
      /// Радиус клика.
      /// </summary>
      public float clickRadius = 40f;
      #endregion

      public Action<Vector2> onPointerDown;
      public Action<Vector2> onPointerUp;
      public Action<Vector2> onDrag;
      public Action<Vector2> onPointerMove;
      public Action<Vector2> onSwipe;
      public Action<float> onZoom;
      public Action<float> onPinch;
      public Action<Vector2> onClick;
      public Action onDoubleClick;
      public Action onStartDragging;
      public Action onFinishDragging;

      private Vector2 _pointerDownPosition;
      private float _prevPointersDistance = 0;
      private float _pointerDownTime;
      /// <summary>
      /// Two downs no more than 0.3 seconds apart count toward a double tap.
      /// </summary>
      private float _doubleTapTime = 0.3f;
      private float _prevTapTime = 0;
      private int _tapCount = 0;
      /// <summary>
      /// Frame number of the last rotation evaluated from OnDrag; -1 means none has been evaluated
      /// yet.
      /// </summary>
      private int _rotateFrame = -1;

      private bool _dragging;

      /// <summary>
      /// The setter fires onStartDragging or onFinishDragging only when the value actually changes.
      /// </summary>
      public bool Dragging
      {
         get { return _dragging; }
         set
         {
            if (_dragging != value)
            {
               _dragging = value;
               var e = _dragging ? onStartDragging : onFinishDragging;
               if (e != null) e();
            }
         }
      }

      /// <summary>
      /// Number of drags that have begun and not yet ended.
      /// </summary>
      private int _touchCount;

      public void OnPointerDown(BaseEventData data)
      {
         PointerEventData pointer = data as PointerEventData;
         // The tap count and the two-finger baselines are updated on every pointer down, before
         // the new down position and time replace the old ones.
         HandleDoubleTap(pointer);
         HandleTwoTouchZoom(pointer);
         HandleTwoFingerRotate(pointer); 
         
         _pointerDownPosition = pointer.position;
         _pointerDownTime = Time.time;

         if (onPointerDown != null) onPointerDown(pointer.position);
      }

      public void OnPointerUp(BaseEventData data)
      {
         PointerEventData pointer = data as PointerEventData;
         Vector2 position = pointer.position;
         if (onPointerUp != null) onPointerUp(position);

         //swipe
         Vector2 delta = position - _pointerDownPosition;
         // The delta is scaled per axis to fractions of the screen. For example, on a 1000x2000
         // screen a 100 px horizontal move gives 0.1, which lies between the default limits of
         // 0.05 and 0.2.
         delta = new Vector2(delta.x / Screen.width, delta.y / Screen.height);
         if (delta.magnitude > swipeMinDistancePercent &&
             delta.magnitude < swipeMaxDistancePercent &&
             Time.time - _pointerDownTime < swipeMaxTime)
         {
            // Only the direction of the swipe is passed on.
            delta.Normalize();
            if (onSwipe != null) onSwipe(delta);
         }

         //click
         float dist = (position - _pointerDownPosition).magnitude;
         // A click fires on release within clickRadius pixels of the down position, measured here
         // in unscaled pixels, and only once a tap has been counted.
         if (_tapCount > 0 && dist < clickRadius && onClick != null)
         {
            onClick(position);
         }
      }

      public void OnBeginDrag(BaseEventData data)
      {
         // Every begun drag increments the counter, but only the first one sets Dragging.
         _touchCount++;
         if (_touchCount == 1)
         {
            Dragging = true;
         }
      }

      public void OnDrag(BaseEventData data)
      {
         // With two or more touches, the drag drives zoom and rotation instead of a pointer move.
         if (Input.touchCount > 1)
         {
            float curDistance = (Input.touches[0].position - Input.touches[1].position).magnitude;
            // Zoom is the change in finger distance since the last pointer down, not since the
            // previous drag event, divided by the resolution width. For example, fingers spreading
            // from 300 to 500 px on a 1000 px wide resolution give 0.2.
            float zoomValue = (curDistance - _prevPointersDistance)/Screen.currentResolution.width;
            OnZoom(zoomValue);
            // Rotation uses per-frame deltas, so it is evaluated once per frame.
            if (_rotateFrame != Time.frameCount)
            {
               _rotateFrame = Time.frameCount;
               HandleTwoFingerRotate(data as PointerEventData);
            }
         }
         else
         {
            PointerEventData pointer = data as PointerEventData;
            OnPonterMove(pointer);
         }
      }

      public void OnEndDrag( BaseEventData data )
      {
         // Dragging turns off only when the last open drag ends.
         _touchCount--;
         if (_touchCount == 0)
         {
            Dragging = false;
         }
      }

      public void OnScroll( BaseEventData data )
      {
         PointerEventData pointer = data as PointerEventData;
         // For example, a scroll delta of 1 with scrolWheelSpeed 10 gives 10, before any
         // inversion.
         float zoomValue = scrolWheelSpeed * pointer.scrollDelta.y;
         OnZoom( zoomValue );
      }

      public void OnDoubleClick()
      {
         if ( onDoubleClick != null )
            onDoubleClick();
      }                               

      public void OnZoom(float zoomValue)
      {
         // Both wheel zoom and two-finger zoom pass through here, so invertZoom flips the sign of
         // either one (0.2 becomes -0.2).
         if ( invertZoom )
         {
            zoomValue = -1f * zoomValue;
         }

         if ( onZoom != null )
         {
            onZoom( zoomValue );
         }
      }

      public void OnPonterMove(PointerEventData pointer)
      {
         // onDrag receives the delta as a fraction of the screen resolution, while onPointerMove
         // receives the absolute position in pixels.
         float dx = pointer.delta.x/Screen.currentResolution.width;
         float dy = pointer.delta.y/Screen.currentResolution.height;
         if ( onPointerMove != null )
            onPointerMove( new Vector2( pointer.position.x, pointer.position.y ) );

         if (onDrag != null) onDrag( new Vector2(dx, dy) );
      }

      #region Utilities
      private void HandleDoubleTap(PointerEventData pointer)
      {
         // Only single-touch downs count as taps. A tap within _doubleTapTime of the previous one
         // increments the count; otherwise the count restarts at 1.
         if (Input.touchCount < 2)
         {
            if (Time.time - _prevTapTime <= _doubleTapTime)
            {
               _tapCount++;
            }
            else
            {
               _tapCount = 1;
            }
            _prevTapTime = Time.time;
         }
         
         // Every down while the count is 2 or more raises OnDoubleClick, so each further quick tap
         // fires it again.
         if (_tapCount >= 2)
         {
            OnDoubleClick();
         }
      }
      #region Zoom
      private void HandleTwoTouchZoom(PointerEventData pointer)
      {
         if (Input.touchCount > 1)
         {
            // Stores the current finger distance as the baseline for the zoom computed in OnDrag.
            _prevPointersDistance = (Input.touches[0].position - Input.touches[1].position).magnitude;
         }
      }

      #endregion
      #region Rotate

      private void HandleTwoFingerRotate(PointerEventData pointer)
      {
         // Rotations of 1 degree or less are dropped.
         float angleOffset = 1.0f;
         float currentAngle = 0.0f;
         float rotationAngle = 0.0f;

         if (Input.touchCount == 2)
         {
            Touch firstTuch = Input.touches[0];
            Touch secondTuch = Input.touches[1];

            // Rotation is evaluated in frames where a touch moves.
            if (firstTuch.phase == TouchPhase.Moved ||
                secondTuch.phase == TouchPhase.Moved)
            {
               currentAngle = Angle(firstTuch.position, secondTuch.position);
               // The previous angle is rebuilt by subtracting each touch's deltaPosition from its
               // position.
               float prevAngle = Angle(firstTuch.position - firstTuch.deltaPosition,
                                       secondTuch.position - secondTuch.deltaPosition);
               // DeltaAngle gives the signed shortest difference, so a move from 350 to 10 degrees
               // yields +20, not -340.
               rotationAngle = Mathf.DeltaAngle(prevAngle, currentAngle);

               if (Mathf.Abs(rotationAngle) > angleOffset)
               {
                  rotationAngle *= rotateSpeed;
                  if (onPinch != null) onPinch(rotationAngle);
               }
            }
         }
      }

      /// <summary>
      /// Returns the direction from pos1 to pos2, measured from the +x axis, as 0 to 360 degrees.
      /// Vector2.Angle gives only 0 to 180, and a positive cross-product z marks the lower
      /// half-plane; for example, straight down gives 360 - 90 = 270.
      /// </summary>
      private float Angle(Vector2 pos1, Vector2 pos2)
      {
         Vector2 from = pos2 - pos1;
         Vector2 to = new Vector2(1, 0);

         float result = Vector2.Angle(from, to);
         Vector3 cross = Vector3.Cross(from, to);

         if (cross.z > 0)
            result = 360f - result;

         return result;
      }
      #endregion
      #endregion
   }

}
