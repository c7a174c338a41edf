/*
 * Places one spawn-point marker on the battle map and passes a click on it to the MapSpawnPoints
 * instance it was given. Init must run before OnClick, because OnClick uses the point data and
 * selector that Init stores.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Battle.Map
{
    public class SpawnPointView : MonoBehaviour
    {
        private MapSpawnPoints _mapSpawnPoints;
        private MapPoint _spawnPointData;

        [SerializeField] private Text _spawnPointDescription;

        public void Init(Vector2 mapPos, MapSpawnPoints mapSpawnPoints, MapPoint pointData)
        {
            _spawnPointData = pointData;
            _mapSpawnPoints = mapSpawnPoints;

            RectTransform rectTransform = GetComponent<RectTransform>();
            // anchoredPosition is measured from the marker's anchors inside its parent, so mapPos
            // must already be in the map rect's local coordinates.
            rectTransform.anchoredPosition = mapPos;

            _spawnPointDescription.text = pointData.PointDescription;
        }

        public void OnClick()
        {
            _mapSpawnPoints.SelectSpawnPoint(_spawnPointData);
        }
    }
}
