/*
 * Converts world positions into anchored positions on a UI map by linear scaling between two
 * reference corners. Awake pairs the world corner markers from MapWorldMarkers with two
 * RectTransforms on the map and computes one scale factor that is applied to both axes. GetMapPos
 * then offsets each position from the bottom-left corner. If any reference is missing, the
 * component disables itself and IsValid stays false, so callers should check IsValid before
 * GetMapPos.
 */
using UnityEngine;

namespace Game.UI.Battle.Map
{
    public class MapContainer : MonoBehaviour
    {
        [SerializeField] 
        public MapPanelView MapPanel;
        
        [SerializeField]
        private RectTransform _leftBotTransform;
        
        [SerializeField]
        private RectTransform _rightTopTransform;
        
        [SerializeField]
        [Tooltip("Map is rotated 90' clockwise.")]
        private bool _isRotated;
        
        private Transform _worldLeftBotTransform;
        private Transform _worldRightTopTransform;
        
        private float _scale;

        public bool IsValid()
        {
            return _worldLeftBotTransform != null && _worldRightTopTransform != null && _leftBotTransform != null && _rightTopTransform != null;
        }

        public bool IsRotated
        {
            get { return _isRotated; }
        }
        
        private void Awake()
        {
            MapWorldMarkers markers = FindObjectOfType<MapWorldMarkers>();
            if (markers == null || markers.leftBotPoint == null || markers.rightTopPoint == null || _leftBotTransform == null || _rightTopTransform == null)
            {
                // The world transforms stay null here, which is what makes IsValid return false.
                enabled = false;
                return;
            }
            
            _worldLeftBotTransform = markers.leftBotPoint;
            _worldRightTopTransform = markers.rightTopPoint;

            Vector3 worldScale = _worldRightTopTransform.position - _worldLeftBotTransform.position;
            Vector2 mapScale = _rightTopTransform.anchoredPosition - _leftBotTransform.anchoredPosition;

            // Ignoring world absolute yScale cause of map vertical alignment at
            // the factory scene.
            if (!_isRotated)
            {
                // For example, a map x span of 400 against a world x span of 200 gives a scale of
                // 2. Abs keeps the scale positive if the corners are reversed.
                _scale = Mathf.Abs(mapScale.x / worldScale.x);
            }
            else
            {
                // On a rotated map the world z axis runs along the map's horizontal axis, so the
                // map x span is divided by the world z span.
                _scale = Mathf.Abs(mapScale.x / worldScale.z);
            }
        }
        
        /// <summary>
        /// Calculates position on map based on world ones.
        /// </summary>
        public Vector2 GetMapPos(Vector3 worldPos)
        {
            Vector2 mapPos;
            if (!_isRotated)
            {
                // Unrotated case: world x maps to map x and world z maps to map y. With world
                // corner (0,_,0), map corner (-200,-200) and scale 2, world (50,_,30) becomes
                // (-100,-140).
                mapPos.x = _leftBotTransform.anchoredPosition.x + (worldPos.x - _worldLeftBotTransform.position.x) * _scale;
                mapPos.y = _leftBotTransform.anchoredPosition.y + (worldPos.z - _worldLeftBotTransform.position.z) * _scale;
            }
            else
            {
                // Rotated case: map x falls as world z rises, and map y follows world x. With the
                // same corners, world (50,_,30) becomes (-260,-100).
                mapPos.x = _leftBotTransform.anchoredPosition.x - (worldPos.z - _worldLeftBotTransform.position.z) * _scale;
                mapPos.y = _leftBotTransform.anchoredPosition.y + (worldPos.x - _worldLeftBotTransform.position.x) * _scale;
            }
            return mapPos;
        }
    }
}
