/*
 * Creates one selectable marker for each spawn point set of the player's team in a TDMMatch,
 * labelled A, B, C and so on. When map info is invalid, it runs in emergency mode, putting the
 * markers under a separate parent at position zero instead of on the map. Selections are forwarded
 * to the map panel.
 */
using Game.Match;
using Solvovel;
using UnityEngine;


namespace Game.UI.Battle.Map
{
    public class MapSpawnPoints : MapComponent
    {
        [SerializeField]
        private GameObject _spawnPointMarker;
        
        [SerializeField]
        private Transform _emergencyPointParent;

        protected override bool IsNeeded
        {
            // Only team deathmatch shows spawn points; other matches skip this overlay entirely.
            get { return Match.Match.instance is TDMMatch; }
        }

        public void SelectSpawnPoint(MapPoint point)
        {
            if (MapInfo.MapPanel != null)
            {
                MapInfo.MapPanel.PointSelect(point);
            }
        }
        
        protected override void Activate()
        {
            // Unlike the other overlays, an invalid map does not stop activation; it switches to
            // emergency mode.
            var emergency = !IsMapInfoValid;
            
            SetSpawnPoints(emergency);
        }
        
        private void SetSpawnPoints(bool emergency)
        {
            // The emergency parent is visible only in emergency mode and is hidden otherwise.
            _emergencyPointParent.gameObject.SetActive(emergency);
            
            var matchDesc = Match.Match.instance as TDMMatch;

            if (matchDesc == null)
            {
                return;
            }
            
            if (matchDesc.team == null)
            {
                return;
            }
            
            var spawnPointSets = matchDesc.SpawnPointSetsForTeam(matchDesc.team.index);
            
			if (spawnPointSets == null)
			{
				return;
			}
			
            int pointsCount = spawnPointSets.Length;
            
            // Creating spawn point markers.
            for (int i = 0; i < pointsCount; i++)
            {
                SpawnPointSet spawnPointSet = spawnPointSets[i];

                if (spawnPointSet == null)
                {
                    // A null set is skipped but still uses up its letter, so a null second set
                    // gives the labels A and C.
                    continue;                    
                }
                Vector2 mapPos = Vector2.zero;
                if(!emergency)
                {
                    // The first spawn point of a set stands for the whole set on the map.
                    Vector3 spawnPointPos = spawnPointSet.spawnPoints[0].transform.position;
                    mapPos = MapInfo.GetMapPos(spawnPointPos);
                }
                // In emergency mode GetMapPos is never called, so the position stays zero and
                // layout under the emergency parent decides placement.
                Transform parentTransfrom = emergency ? _emergencyPointParent : transform;
                
                var point = Instantiate(_spawnPointMarker, parentTransfrom).GetComponent<SpawnPointView>();

                // i of 2 gives 'C'; this holds for up to 26 sets before leaving the letters.
                string pointName = ((char)('A' + i)).ToString();
                
                var pointData = new MapPoint
                {
                    PointDescription = pointName,
                    PointIndex = spawnPointSet.SpawnPointSetIndex
                };                    
                
                point.Init(mapPos, this, pointData);
            }
        }
    }
}
