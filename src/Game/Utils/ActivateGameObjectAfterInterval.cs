using System.Collections;
using UnityEngine;

namespace Game.Utils
{
    /// <summary>
    /// After _interval seconds, activates every listed object. Disabling deactivates them all
    /// again, and the pending coroutine is stopped at the same time.
    /// </summary>
    public class ActivateGameObjectAfterInterval : MonoBehaviour
    {

        [SerializeField] private float _interval;
        [SerializeField] private GameObject[] _gameObjects;

        private void OnEnable()
        {
            StartCoroutine(WaitCoroutine());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
            for (int i = 0; i < _gameObjects.Length; i++)
            {
                if (_gameObjects [i] != null)
                {
                    _gameObjects [i].SetActive(false);
                }
            }
        }

        IEnumerator WaitCoroutine()
        {
            yield return new WaitForSeconds(_interval);
            for (int i = 0; i < _gameObjects.Length; i++)
            {
                if (_gameObjects [i] != null)
                {
                    _gameObjects [i].SetActive(true);
                }
            }
        }
    }
}
