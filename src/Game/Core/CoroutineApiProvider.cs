/*
 * Marks its GameObject to survive scene loads, so it lives until Release destroys it.
 */
using UnityEngine;

namespace Game.Core
{
    public class CoroutineApiProvider : MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        public void Release()
        {
            Destroy(gameObject);
        }
    }
}
