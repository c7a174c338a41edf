/*
 * Shows one root GameObject per level of detail, following a LODController's LODChangedEvent.
 * Start deactivates every root except the current level's. Each change activates the new root
 * before deactivating the old one. Entries holding the same object as the active level are left
 * on. Changes raised while the object is invisible are ignored; LODController's visibility event
 * carries the current level, which brings the switcher up to date when the object becomes visible.
 */
using UnityEngine;
using Game.Common;

namespace Game.LOD {
	[AddComponentMenu("Game/LOD/LOD Object Switcher")]
	public class LODObjectSwitcher : MonoBehaviour {
		/// <summary>
		/// Level whose root is currently shown. It can be past the array end, in which case no root
		/// is shown.
		/// </summary>
		private int _currentLOD;

		[SerializeField]
		private GameObject[] _lodRootObjects;

		[SerializeField]
		private LODController _lodController;

		public LODController lodController { get { return _lodController; } set { _lodController = value; } }
		public int lodCount {
			get {
				return _lodRootObjects.Length;
			}
			set {
				System.Array.Resize(ref _lodRootObjects, value);
			}
		}

		/// <summary>
		/// The added root is shown only if it belongs to the current level.
		/// </summary>
		public void SetLODRootObject( int lod, GameObject rootObject ) {
			if( _lodRootObjects.Length <= lod ) {
				lodCount = lod + 1;
			}

			_lodRootObjects[ lod ] = rootObject;
			if( rootObject != null ) {
				rootObject.SetActive( lod == _currentLOD );
			}
		}

		/// <summary>
		/// Roots are assumed to start active. Start only switches off non-current roots and does
		/// not activate the current one.
		/// </summary>
		private void Start() {
			if( _lodController == null ) {
				_lodController = GetComponent< LODController >();
				if( _lodController == null ) {
					return;
				}
			}

			_lodController.LODChangedEvent += OnLODChanged;
			_currentLOD = _lodController.lod;

			GameObject prevLODRootObject = _currentLOD < _lodRootObjects.Length ? _lodRootObjects[ _currentLOD ] : null;
			for( int lod = 0; lod < _lodRootObjects.Length; ++lod ) {
				GameObject lodRootObject = _lodRootObjects[ lod ];

				if( lod != _currentLOD ) {
					// A root shared with the active level stays on, wherever it appears in
					// the array.
					if( !object.ReferenceEquals( lodRootObject, prevLODRootObject ) ) {
						lodRootObject.SetActive( false );
					}
				} else {
					prevLODRootObject = lodRootObject;
				}
			}
		}

		private void OnDestroy() {
			if( _lodController != null ) {
				_lodController.LODChangedEvent -= OnLODChanged;
			}

			_lodController = null;
			_lodRootObjects = null;
		}

		/// <summary>
		/// The old level stays recorded while invisible, so the catch-up event on visibility
		/// performs the swap.
		/// </summary>
		private void OnLODChanged( int newLOD, int oldLOD, bool isVisible ) {
			if( isVisible ) {
				if( newLOD != _currentLOD ) {
					int lodCount = _lodRootObjects.Length;

					if( newLOD < lodCount ) {
						GameObject newLODRootObject = _lodRootObjects[ newLOD ];

						if( _currentLOD < lodCount ) {
							GameObject currentLODRootObject = _lodRootObjects[ _currentLOD ];
							// When the same object serves both levels, nothing is toggled.
							if( !object.ReferenceEquals( currentLODRootObject, newLODRootObject ) ) {
								if( newLODRootObject != null ) newLODRootObject.SetActive( true );
								if( currentLODRootObject != null ) currentLODRootObject.SetActive( false );
							}
						} else if( newLODRootObject != null ) {
							newLODRootObject.SetActive( true );
						}
					} else if( _currentLOD < lodCount && _lodRootObjects[ _currentLOD ] != null ) {
						_lodRootObjects[ _currentLOD ].SetActive( false );
					}

					_currentLOD = newLOD;
				}
			}
		}
	}
}
