/*
 * Enables one set of Renderers per level of detail, following a LODController's LODChangedEvent.
 * SetupLODs in Start enables the current level's renderers and disables all others. Each visible
 * change then disables the old set before enabling the new one, so a renderer listed in both ends
 * enabled. Events raised while invisible are ignored until the controller's visibility event
 * brings the level up to date.
 */
using System;
using UnityEngine;
using Game.Common;

namespace Game.LOD 
{
	[AddComponentMenu( "Game/LOD/LOD Renderers Switcher" )]
	public class LODRenderersSwitcher: MonoBehaviour 
    {
        [Serializable]
        public struct LOD
        {
            public Renderer[] renderers;
        }

		/// <summary>
		/// Level whose renderers are enabled. It can be past the array end, in which case no
		/// renderers are enabled.
		/// </summary>
		private int _currentLOD;

        [SerializeField]
        private LOD[] _lods;

		[SerializeField]
		private LODController _lodController;

		public LODController lodController {
			get {
				return _lodController;
			}
			set {
				_lodController = value;
			}
		}
		public int lodCount {
			get {
				return _lods.Length;
			}
			set {
				// New struct entries would hold null renderer arrays. They are filled with empty
				// arrays so the loops below can read Length without null checks.
				int originalLODCount = _lods != null ? _lods.Length : 0;

				Array.Resize( ref _lods, value );

				for( int lod = originalLODCount; lod < _lods.Length; ++lod ) {
					_lods[ lod ].renderers = Array< Renderer >.empty;
				}
			}
		}

		/// <summary>
		/// The assigned renderers are enabled only when they belong to the current level.
		/// </summary>
		public void SetLOD( int lod, Renderer[] renderers ) {
			if( _lods.Length <= lod ) {
				lodCount = lod + 1;
			}

			_lods[ lod ].renderers = renderers;

			bool enabled = lod == _currentLOD;

			for( int rendererIndex = 0; rendererIndex < renderers.Length; ++rendererIndex ) {
				renderers[ rendererIndex ].enabled = enabled;
			}
		}

		private void Start() 
        {
			if( _lodController == null )
            {
				_lodController = GetComponent< LODController >();
				if( _lodController == null ) 
                {
					return;
				}
			}

			_lodController.LODChangedEvent += OnLODChanged
            ;
			SetupLODs();
		}

		private void OnDestroy() {
			if( _lodController != null ) {
				_lodController.LODChangedEvent -= OnLODChanged;
			}

			_lodController = null;
			_lods = null;
		}

		/// <summary>
		/// Applied once at Start so the renderer states match the controller before any event
		/// arrives.
		/// </summary>
		private void SetupLODs()
        {
			_currentLOD = _lodController.lod;

			for( int lod = 0; lod < _lods.Length; ++lod ) {
				bool enabled = ( lod == _currentLOD );
				Renderer[] renderers = _lods[ lod ].renderers;

				for( int i = 0; i < renderers.Length; ++i ) {
					renderers[ i ].enabled = enabled;
				}
			}
		}

		/// <summary>
		/// Old renderers are disabled first and new ones enabled second, so a renderer shared by
		/// both levels ends up enabled.
		/// </summary>
		private void OnLODChanged( int newLOD, int oldLOD, bool isVisible ) {
			if( isVisible ) {
				if( newLOD != _currentLOD ) {
					if( _currentLOD < _lods.Length ) {
						Renderer[] currentRenderers = _lods[ _currentLOD ].renderers;

						for( int rendererIndex = 0; rendererIndex < currentRenderers.Length; ++rendererIndex ) {
							currentRenderers[ rendererIndex ].enabled = false;
						}
					}

					if( newLOD < _lods.Length ) {
						Renderer[] currentRenderers = _lods[ newLOD ].renderers;

						for( int rendererIndex = 0; rendererIndex < currentRenderers.Length; ++rendererIndex ) {
							currentRenderers[ rendererIndex ].enabled = true;
						}
					}

					_currentLOD = newLOD;
				}
			}
		}
	}
}
