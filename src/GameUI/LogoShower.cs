/*
 * Keeps this object across scene loads and moves it to the last sibling, so it draws above its
 * siblings.
 */
using UnityEngine;

namespace GameUI
{
  public class LogoShower : MonoBehaviour
  {
    private void Awake()
    {
      DontDestroyOnLoad(gameObject);
      transform.SetAsLastSibling();
    }
  }
}
