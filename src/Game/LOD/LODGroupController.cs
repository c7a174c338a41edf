/*
 * Drives a Unity LODGroup from a LODController by forcing the group to the controller's current
 * level. The group is disabled when the level is at or past the group's level count. Start
 * resolves both components from the same GameObject when they are not assigned, then subscribes to
 * LODChangedEvent. The property setters, OnEnable and OnDisable keep the subscription in step when
 * either side changes. Each path that lets go of the group calls ForceLOD(-1), returning it to
 * Unity's own selection.
 */
using UnityEngine;

namespace Game.LOD 
{
	[AddComponentMenu( "Game/LOD/LOD Group Controller" )]
	public class LODGroupController: MonoBehaviour 
    {
		/// <summary>
		/// Cached lodCount of the current group. It is compared against controller levels to decide
		/// whether the group should be enabled at all.
		/// </summary>
		private int _lodGroupLodCount;

		[SerializeField]
		private LODGroup _lodGroup;

		[SerializeField]
		private LODController _lodController;

		/// <summary>
		/// Set in Start. Before that, setters and OnEnable only store references and leave
		/// subscribing to Start.
		/// </summary>
		private bool _isStarted;

		public LODController lodController 
        {
			get 
            {
				return _lodController;
			}
			set
            {
				// The handler moves to the new controller only after Start, while enabled, and
				// when a group exists. Otherwise Start or OnEnable subscribes later.
				if( value != null ) 
				{
					if( _lodController != null && _lodController != value )
					{
						_lodController.LODChangedEvent -= OnLODChanged;
					}

					if( _isStarted && enabled && _lodController != value && _lodGroup != null ) 
					{
						value.LODChangedEvent += OnLODChanged;
						SetupLOD( value.lod );
					}
				} 
				else if( _lodController != null )
                {
					_lodController.LODChangedEvent -= OnLODChanged;

					if( _lodGroup != null )
                    {
						_lodGroup.ForceLOD( -1 );
					}
				}

				_lodController = value;
			}
		}

		public LODGroup lodGroup 
        {
			get 
            {
				return _lodGroup;
			}
			set
            {
				// The old group is always released. Subscription happens here only when there was
				// no group before, because with a previous group the handler is already attached.
				if( value != _lodGroup ) 
				{
					if( _lodGroup != null ) 
					{
						_lodGroup.ForceLOD( -1 );
					}

					if( value != null ) 
					{
						_lodGroupLodCount = value.lodCount;
                        
						if( _isStarted && enabled && _lodGroup == null && _lodController != null ) 
						{
							_lodGroup = value;
							_lodController.LODChangedEvent += OnLODChanged;
							SetupLOD( _lodController.lod );
						}
					} 
					else 
					{
						_lodGroupLodCount = 0;
                        
						if( _lodController != null )
                        {
							_lodController.LODChangedEvent -= OnLODChanged;
						}
					}

					_lodGroup = value;
				}
			}
		}

		/// <summary>
		/// Without a controller the group count is still cached, and no subscription is made.
		/// </summary>
		private void Start()
        {
			_isStarted = true;

			if( _lodController == null )
            {
				_lodController = GetComponent< LODController >();
				if( _lodController == null )
                {
					if( _lodGroup != null )
					{
						_lodGroupLodCount = _lodGroup.lodCount;
					}
					return;
				}
			}

			if( _lodGroup == null )
            {
				_lodGroup = GetComponent< LODGroup >();
				if( _lodGroup == null )
                {
					return;
				}
			}

			_lodGroupLodCount = _lodGroup.lodCount;

			_lodController.LODChangedEvent += OnLODChanged;
			SetupLOD( _lodController.lod );
		}

		/// <summary>
		/// OnEnable runs before Start on first activation, so the _isStarted check leaves that
		/// first subscribe to Start and avoids adding the handler twice.
		/// </summary>
		private void OnEnable()
        {
			if( _isStarted && _lodController != null && _lodGroup != null ) 
			{
				_lodController.LODChangedEvent += OnLODChanged;
				SetupLOD( _lodController.lod );
			}
		}

		/// <summary>
		/// Unsubscribes and returns the group to automatic selection, so a disabled controller does
		/// not keep the group pinned.
		/// </summary>
		private void OnDisable()
        {
			if( _lodController != null )
            {
				_lodController.LODChangedEvent -= OnLODChanged;
			}

			if( _lodGroup != null )
            {
				_lodGroup.ForceLOD( -1 );
			}
		}

		private void OnDestroy()
        {
			if( _lodController != null )
            {
				_lodController.LODChangedEvent -= OnLODChanged;
			}

			if( _lodGroup != null )
            {
				_lodGroup.ForceLOD( -1 );
			}

			_lodController = null;
			_lodGroup = null;
		}

		/// <summary>
		/// For example, with a 3-level group: level 1 enables the group and forces level 1; level 3
		/// disables the group.
		/// </summary>
		private void SetupLOD( int lod ) 
		{
			if( lod < _lodGroupLodCount ) 
			{
				_lodGroup.enabled = true;
				_lodGroup.ForceLOD( lod );
			} 
			else 
			{
				_lodGroup.enabled = false;
			}
		}

		/// <summary>
		/// Same rule as SetupLOD, but it reacts whether or not the object is visible, and it only
		/// toggles enabled when the state differs.
		/// </summary>
		private void OnLODChanged( int newLOD, int oldLOD, bool isVisible ) 
        {
			if( newLOD < _lodGroupLodCount ) 
			{
				if( !_lodGroup.enabled )
                {
					_lodGroup.enabled = true;
				}

				_lodGroup.ForceLOD( newLOD );
			}
			else if( _lodGroup.enabled )
            {
				_lodGroup.enabled = false;
			}
		}
	}
}
