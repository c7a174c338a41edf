/*
 * Loads the map prefab for the current match location from Resources, falling back to a default
 * prefab, and parents it under this object. It then gives the prefab's MapContainer, linked to the
 * map panel, to the mech, beacon and spawn-point overlays, so each can decide whether to activate.
 */
using UnityEngine;

namespace Game.UI.Battle.Map
{
    public class MapForSceneLoader : MonoBehaviour
    {
        private const string MapsFolder = "UI/Battle/Maps/Scene{0}";
        private const string DefaultMap = "UI/Battle/Maps/MapDefault";
        
        [SerializeField]
        private MapPanelView _mapPanel;

        [SerializeField]
        private MapMechs _mapMechs;

        [SerializeField]
        private MapBeacons _mapBeacons;

        [SerializeField]
        private MapSpawnPoints _mapSpawnPoints;
        
		private void Start()
		{
            string location = Match.Match.instance.locationName;
            // For a location named Harbor, this gives UI/Battle/Maps/SceneHarbor.
            string path = string.Format(MapsFolder, location);
            var nextScreen = Resources.Load(path) as GameObject;
            if (nextScreen == null)
            {
                Debug.LogError("[MAP] Can't find MapScreen for this scene.");
                nextScreen = Resources.Load(DefaultMap) as GameObject;
                if (nextScreen == null)
                {
                    Debug.LogError("[MAP] Can't find Default MapScreen");
                    // When neither prefab exists, the whole map's parent is hidden and no overlay
                    // ever receives MapInfo.
                    transform.parent.gameObject.SetActive(false);
                    return;
                }
            }

            nextScreen = Instantiate(nextScreen);
            var mapInfo = nextScreen.GetComponent<MapContainer>();
            if (mapInfo == null)
            {
                // Without a MapContainer the instance is left unparented and no overlay is
                // activated.
                return;
            }
            
            mapInfo.MapPanel = _mapPanel;

            var rectTransform = nextScreen.GetComponent<RectTransform>();
            // The prefab's anchored position is saved before SetParent, and it is restored after
            // scale is reset to one, so the prefab's own layout placement survives reparenting.
            var anchoredPosition = rectTransform.anchoredPosition;
            nextScreen.transform.SetParent(transform);
            rectTransform.localScale = Vector3.one;
            rectTransform.anchoredPosition = anchoredPosition;
            
            ActivateComponent(_mapMechs, mapInfo);
            ActivateComponent(_mapBeacons, mapInfo);
            // Each overlay gets the same container before its IsNeeded check, so skipped overlays
            // still reference it.
            ActivateComponent(_mapSpawnPoints, mapInfo);
		}

        private void ActivateComponent(MapComponent mapComponent, MapContainer mapContainer)
        {
            mapComponent.MapInfo = mapContainer;
            mapComponent.TryActivate();
        }
    }
}
