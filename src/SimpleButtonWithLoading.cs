/*
 * Puts a button into a loading state that shows an animation object, hides the listed objects and
 * blocks interaction. It remembers the requested interactable value so that value returns when
 * loading ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SimpleButtonWithLoading : MonoBehaviour
{
   [SerializeField]
   private Button _button;

   [SerializeField]
   private GameObject _loadingAnimationObject;

   [SerializeField]
   private List<GameObject> _objectsToHide;

   private bool _interactable;

   private bool _isLoading;

   private void Awake()
   {
      _interactable = _button.interactable;
   }

   public void ToggleLoading( bool showLoading )
   {
      if ( _loadingAnimationObject != null )
      {
         _loadingAnimationObject.SetActive( showLoading );
         // Without a loading object, nothing visible changes, but _isLoading is still recorded.
         _button.interactable = _interactable && !showLoading;
         foreach (var gameObj in _objectsToHide)
         {
            gameObj.SetActive( !showLoading );
         }
      }

      _isLoading = showLoading;
   }

   public void SetInteractable( bool interactable )
   {
      _interactable = interactable;

      // While loading, the new value is only stored; it takes effect on the next
      // ToggleLoading(false).
      if ( !_isLoading )
      {
         _button.interactable = _interactable;
      }
   }
}
