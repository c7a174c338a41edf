/*
 * Places base and capture-zone markers on the battle map. Activate converts the first spawn point
 * of the player's team, and of the other team, into map coordinates through MapInfo. It then moves
 * one HUD marker onto each capture zone. It runs only for matches that depend on capture zones.
 * SelectSpawnPoint forwards a bare point index to the map panel.
 */
using Game.Match;
using UnityEngine;

namespace Game.UI.Battle.Map
{
    public class MapBeacons : MapComponent
    {
        [SerializeField] 
        private RectTransform _friendBase;
        
        [SerializeField] 
        private RectTransform _enemyBase;
        
        [SerializeField]
        private RectTransform[] _kohPointHuds = null;
        
        protected override bool IsNeeded
        {
            // When this is false, TryActivate neither shows this object nor calls Activate.
            get { return Match.Match.instance is ICaptureZonesDependent; }
        }
        
        /// <summary>
        /// Wraps the index in a MapPoint with no description, and does nothing when no map panel
        /// has been assigned.
        /// </summary>
        public void SelectSpawnPoint(int pointIndex)
        {
            if (MapInfo.MapPanel != null)
            {
                var pointData = new MapPoint
                {
                    PointIndex = pointIndex
                };
                
                MapInfo.MapPanel.PointSelect(pointData);
            }
        }
        
        protected override void Activate()
        {
            if (!IsMapInfoValid)
            {
                return;
            }
            
            // If the match instance is not a Match.Match, the cast gives null and both base
            // markers keep their prefab positions.
            var matchDescription = Match.Match.instance as Match.Match;
            
            // If match description is valid and the player's team is assigned
            if (matchDescription != null && ((ITeamMatch)matchDescription).team != null)
            {
                // Setting up friendly spawn point.
                int friendlyTeamId = ((ITeamMatch)matchDescription).team.index;
                // Team 0 gives enemy 1 and team 1 gives enemy 0, so this mapping holds only for
                // two teams indexed 0 and 1.
                int enemyTeamId = 1 - friendlyTeamId;
                // These are the spawn points of the current preset; GetFirstTeamSpawnPoint returns
                // indices into this array.
                var spawnPoints = matchDescription.GetSpawnPoints(matchDescription.SpawnPresetIndex);
            
                // Fetching and aligning friend base marker position.
                int friendlyTeamSpawn = matchDescription.GetFirstTeamSpawnPoint(friendlyTeamId);
                _friendBase.anchoredPosition = MapInfo.GetMapPos(spawnPoints[friendlyTeamSpawn].position);
            
                // Adjusting enemy base marker position.
                var enemyTeamSpawn = matchDescription.GetFirstTeamSpawnPoint(enemyTeamId);
                _enemyBase.anchoredPosition = MapInfo.GetMapPos(spawnPoints[enemyTeamSpawn].position);
            }
            
            if (Match.Match.instance is ICaptureZonesDependent)
            {
                var captureZonesDependent = Match.Match.instance as ICaptureZonesDependent;
                var points = captureZonesDependent.captureZones;

                // The loop is bounded by both arrays, so zones beyond the HUD count get no marker
                // and spare HUDs keep their prefab position.
                for (int i = 0; i < points.Length && i < _kohPointHuds.Length; i++)
                {
                    var worldPosition = points[i].transform.position;

                    Vector2 mapPosition = MapInfo.GetMapPos(worldPosition);

                    _kohPointHuds[i].anchoredPosition = mapPosition;
                }
            }
        }
    }
}
