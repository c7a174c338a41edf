/*
 * Chooses a level of detail for one object from its camera distance and raises LODChangedEvent
 * when the level or its visibility changes. Switcher components listen to that event. Awake
 * converts the serialized distance bands to scaled squared values and negates the frustum margins.
 * The component registers with LODManager, which calls UpdateLOD in round-robin batches. Objects
 * with a Renderer register and unregister through Unity's visibility callbacks. Objects without
 * one register in Start and test the frustum themselves. ForceLOD pins a level and takes the
 * controller out of the manager; a negative value hands control back.
 */
using UnityEngine;
using Game.Camera;

namespace Game.LOD 
{
	[AddComponentMenu( "Game/LOD/LOD Controller" )]
	public class LODController: MonoBehaviour, IInitialSetup 
    {
		/// <summary>
		/// Set in Awake when this GameObject has a Renderer. In that case visibility comes from
		/// OnBecameVisible/OnBecameInvisible rather than from the frustum test in UpdateLOD.
		/// </summary>
		private bool _hasRenderer;

		private bool _isVisible;

        [SerializeField]
        private Transform _referenceTransform;

        [SerializeField]
        private Vector3 _localReferencePoint;

        [SerializeField]
        private Vector2 _size;

		/// <summary>
		/// Index of the current level. _minSqDistance and _maxSqDistance hold that level's band, so
		/// UpdateLOD can compare one value against them and only walk the array when the distance
		/// leaves the band.
		/// </summary>
		private int _lod;

		private float _maxSqDistance;

		private float _minSqDistance;

        [SerializeField]
        private LOD[] _lods;

		/// <summary>
		/// Awake sets this to -1, which means automatic selection. Any value of 0 or more is a
		/// level pinned by ForceLOD.
		/// </summary>
		private int _forceLOD;

        public int lod
        {
            get
            {
                return _lod;
            }
        }

        public int lodCount
        {
            get
            {
                return _lods.Length;
            }
            set
            {
               // Growing the array leaves the new entries null until SetLOD fills them, and
               // shrinking drops the highest levels.
               System.Array.Resize(ref _lods, value);
            }
        }

        /// <summary>
        /// A negative argument restores automatic mode without changing _lod. The controller
        /// rejoins the manager only if it has no Renderer or is currently visible. A non-negative
        /// argument leaves the manager first, so later UpdateLOD batches cannot override the pinned
        /// level. The level is then clamped to the last one; for example, 7 with 3 levels becomes
        /// 2.
        /// </summary>
        public void ForceLOD(int lod)
        {
            _forceLOD = lod;

            if (lod < 0)
            {
                if (!_hasRenderer || _isVisible)
                {
                    LODManager.AddLODController(this, false);
                } 
                else
                {
                    LODManager.RemoveLODController(this);
                }
            } 
            else
            {
                LODManager.RemoveLODController(this);

                if (_lods.Length <= lod)
                {
                    lod = _lods.Length - 1;
                }

                int currentLod = _lod;
                if (lod != currentLod)
                {
                    _lod = lod;
                    if (LODChangedEvent != null)
                    {
                        LODChangedEvent(lod, currentLod, _isVisible);
                    }
                }
            }
        }


		/// <summary>
		/// Stores squared distances and grows the array when lod is past its end. For example,
		/// SetLOD(1, 10, 20) stores 100 and 400. It does not change the current band fields.
		/// </summary>
		public void SetLOD(int lod, float minDistance, float maxDistance) 
        {
			if( _lods.Length <= lod )
            {
				lodCount = lod + 1;
			}

			minDistance *= minDistance;
			maxDistance *= maxDistance;

			_lods[ lod ] = new LOD( minDistance, maxDistance );
        }

		public bool isVisible
        {
			get
            {
				return _isVisible;
			}
		}

		public event System.Action< int, int, bool > LODChangedEvent;

        public Transform  referenceTransform
        {
            get
            {
                return _referenceTransform;
            }
            set
            {
                  _referenceTransform  = value;
            }
        }



        public Vector3 localReferencePoint  {
            get
            {
                return _localReferencePoint;
            }
            set
            {
                _localReferencePoint = value;
            }
        }

        public Vector2 size
        {
            get
            {
                 return _size;
            }
            set
            {
                _size = value;
            }
        }

        /// <summary>
        /// Slot in LODManager's controller array, or -1 while unregistered. LODManager keeps it
        /// current as it swaps entries on removal.
        /// </summary>
        public int index
        {
            get;
            set;
        }

        /// <summary>
        /// Raises the event with the same old and new level so that listeners which ignore
        /// invisible changes can catch up. The controller rejoins the manager only in automatic
        /// mode, and it is updated right away so the level is fresh before the next batch.
        /// </summary>
        public void OnBecameVisible()
        {
            _isVisible = true;

            if (_forceLOD < 0)
            {
                LODManager.AddLODController(this, true);
            }

            if (LODChangedEvent != null)
            {
                LODChangedEvent(_lod, _lod, true);
            }
        }

        /// <summary>
        /// Leaves the manager even in automatic mode, so invisible renderer objects cost nothing
        /// per frame until OnBecameVisible.
        /// </summary>
        public void OnBecameInvisible()
        {
            _isVisible = false;

            LODManager.RemoveLODController(this);

            if (LODChangedEvent != null)
            {
                LODChangedEvent(_lod, _lod, false);
            }
        }

        /// <summary>
        /// Called by LODManager with the active camera frustum. It may move several levels in one
        /// call, but only in one direction per call.
        /// </summary>
        public void UpdateLOD(CameraFrustum cameraFrustum)
        {
            Vector3 referencePosition = _referenceTransform.TransformPoint(_localReferencePoint);
            bool isVisibleChanged = false;

            if (!_hasRenderer)
            {
                // _size was negated in Awake, so each test passes while the signed distance
                // exceeds minus the margin. With size.x = 2, a distance of -1.5 to the left plane
                // counts as inside and -2.5 does not.
                if (_size.x < cameraFrustum.leftFrustumPlane.GetDistanceToPoint(referencePosition) &&
                    _size.x < cameraFrustum.rightFrustumPlane.GetDistanceToPoint(referencePosition) &&
                    _size.y < cameraFrustum.bottomFrustumPlane.GetDistanceToPoint(referencePosition) &&
                    _size.y < cameraFrustum.topFrustumPlane.GetDistanceToPoint(referencePosition)
                )
                {
                    if (!_isVisible)
                    {
                        _isVisible = true;
                        isVisibleChanged = true;
                    }
                }
                else if (_isVisible)
                {
                    _isVisible = false;
                    isVisibleChanged = true;
                }
            }

            // Squared distance is scaled by the frustum's FOV factor and divided by lodBias
            // squared. With lodBias 2, a raw squared distance of 400 becomes 100, which keeps
            // higher-detail levels longer.
            float sqDistance = Vector3.SqrMagnitude(referencePosition - cameraFrustum.cameraPosition) * cameraFrustum.sqFovFactor / (QualitySettings.lodBias * QualitySettings.lodBias);

            int currentLod = _lod;

            // Moving outward: step to the next level and keep stepping while its max is still
            // exceeded. For example, with maxima 100, 400 and 900 and sqDistance 500, the
            // controller goes from level 0 to level 2. The min of the level where it stops becomes
            // the new lower bound, which gives hysteresis between bands.
            if (_maxSqDistance < sqDistance)
            {
                int lodMax = _lods.Length - 1;

                if (currentLod < lodMax)
                {
                    LOD lod;

                    _lod = currentLod + 1;
                    lod = _lods[_lod];
                    _maxSqDistance = lod.maxDistance;

                    while (_lod < lodMax && _maxSqDistance < sqDistance)
                    {
                        lod = _lods[++_lod];
                        _maxSqDistance = lod.maxDistance;
                    }

                    _minSqDistance = lod.minDistance;
                }
            }
            else if (sqDistance < _minSqDistance && 0 < currentLod)
            {
                // Moving inward mirrors the outward walk, stopping at level 0 or at the first
                // level whose min is not above sqDistance.
                LOD lod;

                _lod = currentLod - 1;
                lod = _lods[_lod];
                _minSqDistance = lod.minDistance;

                while (0 < _lod && sqDistance < _minSqDistance)
                {
                    lod = _lods[--_lod];
                    _minSqDistance = lod.minDistance;
                }

                _maxSqDistance = lod.maxDistance;
            }

            // Arguments are new level, previous level and visibility.
            if (isVisibleChanged || currentLod != _lod)
            {
                if (LODChangedEvent != null)
                {
                    LODChangedEvent(_lod, currentLod, _isVisible);
                }
            }
        }

        /// <summary>
        /// Runs before Start. Normal-map stripping happens first so that it also applies when the
        /// component destroys itself below for lack of levels.
        /// </summary>
        private void Awake()
        {
            ShadersProperties shaderSettings = null;

            if (Game.Core.ApplicationContext.QualityService != null)
            {
                ShadersQuality shadersQuality = Game.Core.ApplicationContext.QualityService.GetSerializableQuality<ShadersQuality>();
                shaderSettings = shadersQuality.GetOriginalQuality() as ShadersProperties;
            }
            else
            {
                Debug.LogWarning("[LODContorller] Awake ApplicationContext.QualityService == null! This ok only you play scene from editor.");
            }

            // Only applies when the quality service reports normal maps off. Disabled children are
            // included by passing true to GetComponentsInChildren.
            if (shaderSettings != null && !shaderSettings.NormalMaps)
            {
                Renderer[] renderers = GetComponentsInChildren<Renderer>(true);

                foreach (Renderer renderer in renderers)
                {
                    if (renderer == null)
                    {
                        continue;
                    }

                    UnloadTexture(renderer, "_MechNormalMap");
                    UnloadTexture(renderer, "_WeaponsNormalMap");
                    UnloadTexture(renderer, "_NormalsMap");
                }
            }

            // Unregistered and automatic. These must be set before any LODManager call that checks
            // index.
            index = -1;
            _forceLOD = -1;

            if (_lods == null || _lods.Length == 0)
            {
                // With no levels there is nothing to select, so the component removes itself.
                Destroy(this);

                return;
            }

            if (_referenceTransform == null)
            {
                _referenceTransform = transform;
            }

            const float INV_SQRT_3 = 0.57735026f;

            // Negating once here lets UpdateLOD compare a margin directly against signed plane
            // distances.
            _size.x = -_size.x;
            _size.y = -_size.y;

            _lod = 0;

            LOD lod = _lods[0];
            // Each distance d becomes d*d/3, because INV_SQRT_3 squared is one third. For example,
            // 30 becomes 900 / 3 = 300. LOD is a class, so this rewrites the array entry in place,
            // and level 0's values also seed the current band.
            _minSqDistance = ( lod.minDistance *= lod.minDistance * INV_SQRT_3 * INV_SQRT_3 );
            _maxSqDistance = ( lod.maxDistance *= lod.maxDistance * INV_SQRT_3 * INV_SQRT_3 );

            // Converts the remaining levels the same way, in place.
            for( int lodIndex = 1; lodIndex < _lods.Length; ++lodIndex )
            {
                lod = _lods[ lodIndex ];
                lod.minDistance *= lod.minDistance * INV_SQRT_3 * INV_SQRT_3;
                lod.maxDistance *= lod.maxDistance * INV_SQRT_3 * INV_SQRT_3;
            }

            if( GetComponent< Renderer >() != null )
            {
                _hasRenderer = true;
            }
        }


        [System.Serializable]
        private class LOD
        {
            public LOD( float minDistance, float maxDistance )
            {
                this.minDistance = minDistance;
                this.maxDistance = maxDistance;
            }

            public float minDistance;
            public float maxDistance;
        }



        /// <summary>
        /// Objects without a Renderer get no visibility callbacks, so they join the manager here
        /// and rely on the frustum test in UpdateLOD.
        /// </summary>
        private void Start()
        {
            if (!_hasRenderer)
            {
                LODManager.AddLODController(this, false);
            }
        }

        /// <summary>
        /// Leaves the manager and drops all subscribers so that listeners do not keep this
        /// component reachable.
        /// </summary>
        private void OnDestroy()
        {
            LODManager.RemoveLODController(this);
            LODChangedEvent = null;
        }

        public void InitialSetup()
        {

        }

        /// <summary>
        /// Works on sharedMaterial, so every renderer using that material is affected. The early
        /// return on the white texture means a material shared by many renderers is unloaded only
        /// once. The white texture is put in place before the asset is unloaded so the material
        /// never points at an unloaded texture.
        /// </summary>
        private void UnloadTexture(Renderer renderer, string key)
        {
            if (renderer.sharedMaterial.HasProperty(key) == false)
                return;

            var texture = renderer.sharedMaterial.GetTexture(key);

            if (texture == null || texture == Texture2D.whiteTexture)
                return;

            // The placeholder goes into the same slot that was checked.
            renderer.sharedMaterial.SetTexture(key, Texture2D.whiteTexture);
            Resources.UnloadAsset(texture);
        }
    }
}
