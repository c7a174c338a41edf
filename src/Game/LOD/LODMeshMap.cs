/*
 * Holds, for each level of detail, the MeshFilters that draw it, and exposes them by level through
 * a read-only indexer. When the quality setting for single-level memory optimization is on, Awake
 * keeps one level and destroys the mesh filters and renderers of all others. After that, the map
 * has exactly one entry.
 */
using System;
using System.Linq;
using Game.Common;
using Game.Match;
using UnityEngine;
using Game.Core;

namespace Game.LOD 
{
	public class LODMeshMap: MonoBehaviour 
    {
        [Serializable]
        class LODMeshes: IDisposable
        {
            [SerializeField]
            private MeshFilter[] _meshFilters;

            public ReadOnlyArray< MeshFilter >  meshFilters
            {
                get
                {
                    return new ReadOnlyArray<MeshFilter>(_meshFilters);
                }
            }

            /// <summary>
            /// Disposes every mesh filter of one level.
            /// </summary>
            public void Dispose()
            {
                for (int meshFilterIndex = 0; meshFilterIndex < _meshFilters.Length; ++meshFilterIndex)
                {
                    if (_meshFilters [meshFilterIndex] != null)
                    {
                        var meshFilter = _meshFilters [meshFilterIndex];
                        // Destroy is deferred to the end of the frame, so the filter's gameObject
                        // can still be read on the next line.
                        Destroy(meshFilter);

                        var meshRenderer = meshFilter.gameObject.GetComponent<MeshRenderer> ();
                        if (meshRenderer != null)
                        {
                            // Disabling first stops the renderer drawing during the rest of this
                            // frame, before the deferred Destroy takes effect.
                            meshRenderer.enabled = false;
                            Destroy (meshRenderer);
                        }

                    }
                    _meshFilters [meshFilterIndex] = null;
                }

                _meshFilters = null;
            }
        }

        [SerializeField]
        private LODMeshes[] _lodMeshMap;



		/// <summary>
		/// After the single-level optimization this is 1.
		/// </summary>
		public int count
        {
			get
            {
				return _lodMeshMap.Length;
			}
		}

		public ReadOnlyArray< MeshFilter >  this[ int index ]
        {
			get 
			{
				return _lodMeshMap[ index ].meshFilters;
			}
		}

        private void Awake()
        {
            var quality = ApplicationContext.QualityService.GetQualityProperties<CommonQualityProperties>();
            if( !quality.SingleLodMemoryOprimization )
                return;
            
            // Outside a match, level 0 is kept. In a match, SingleLodIndex is used, clamped to the
            // last level. For example, index 5 with 3 levels keeps level 2.
            int lodIndex = Game.Match.Match.instance == null ? 0 : quality.SingleLodIndex ;
            lodIndex = Math.Min(lodIndex, _lodMeshMap.Length - 1);
            
            var lodMesh = _lodMeshMap[lodIndex];
            // Clearing the kept slot first makes the dispose loop skip it.
            _lodMeshMap[lodIndex] = null;
            for (int i = 0; i < _lodMeshMap.Length; i++)
            {
                if (_lodMeshMap[i] != null)
                {
                    _lodMeshMap[i].Dispose();
                    _lodMeshMap[i] = null;
                }
            } 
        

            // The kept level moves to slot 0 before the resize, so this[0] returns it afterwards.
            _lodMeshMap[0] = lodMesh;

            var meshArray = lodMesh.meshFilters;
            for (int i = 0; i < meshArray.count; i++)
            {
                // The kept level's objects are activated, since no other component is left to
                // switch them on.
                meshArray[i].gameObject.SetActive(true);
            }
            Array.Resize(ref _lodMeshMap, 1);
        }
	}
}
