/*
 * Cycles through a list of images, showing one at a time in order and switching every 0.2 seconds
 * in an endless loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


public class SmallUILoadingIndicator : MonoBehaviour
{
   [SerializeField]
   private List<Image> _points;

   private int _count;

   void Start ()
   {
      _count = _points.Count;
      StartCoroutine(LoadingAnimation());
   }

   private IEnumerator LoadingAnimation()
   {
      var index = _count;

      while (true)
      {
         for (var i = 0; i < _count; ++i)
         {
            // The active point is _count - index. With 3 points, index goes 3, 2, 1, so points 0,
            // 1 and 2 light in turn.
            _points[i].gameObject.SetActive(i == _count - index);
         }

         yield return new WaitForSeconds(0.2f);

         --index;

         if (index <= 0)
         {
            index = _count;
         }
      }
   }
}
