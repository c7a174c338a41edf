/*
 * Base for map overlays. A loader assigns MapInfo and calls TryActivate, which shows the
 * GameObject and runs the subclass's Activate only when IsNeeded is true.
 */
using UnityEngine;

namespace Game.UI.Battle.Map
{
    public abstract class MapComponent : MonoBehaviour
    {
        [SerializeField] 
        public MapContainer MapInfo;
        
        protected abstract void Activate();
        
        protected virtual bool IsNeeded { get { return true; } }      

        protected bool IsMapInfoValid { get { return MapInfo != null && MapInfo.IsValid(); } }
        
        public void TryActivate()
        {
            if (!IsNeeded)
            {
                return;
            }

            gameObject.SetActive(true);
            Activate();
        }
    }
}
