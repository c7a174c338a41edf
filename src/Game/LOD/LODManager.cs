/*
 * Keeps a singleton registry of LODControllers and updates a budget of them each frame in
 * round-robin order. The budget grows when the camera moves far in a frame. The manager creates
 * itself on the first registration. It tracks the camera frustum through CameraController changes
 * and is in the update queue only while there is a frustum and at least one controller. Removal
 * swaps the last entry into the freed slot, and each controller's index field mirrors its slot.
 */
using UnityEngine;
using Game.Common;
using Game.Camera;

namespace Game.LOD 
{
    public class LODManager: MonoBehaviour, IUpdatable
    {
        /// <summary>
        /// Squared per-frame camera movement thresholds: 200 is about 14 units and 2500 is 50
        /// units. Above each threshold, the larger per-frame budget below is used.
        /// </summary>
        [SerializeField]
        private float _fastCameraFrameMoveSqDistance = 200.0f;

        [SerializeField]
        private float _ultraFastCameraFrameMoveSqDistance = 2500.0f;

        [SerializeField]
        private int _regularProcessPerFrameCount = 20;

        [SerializeField]
        private int _fastProcessPerFrameCount = 150;

        [SerializeField]
        private int _ultraFastProcessPerFrameCount = 10000;

        private CameraFrustum _cameraFrustum;

        private Vector3 _cameraPosition;

        private int _lodControllerCount;

        private LODController[] _lodControllers;

        /// <summary>
        /// Round-robin cursor that persists across frames. DoUpdate wraps it when it passes the
        /// live count.
        /// </summary>
        private int _lodControllerIndex;

        private static LODManager _instance;

        public static void  AddLODController(LODController lodController, bool updateControllerImmediately)
        {
            // A non-negative index means the controller is already registered, so duplicates are
            // ignored.
            if (0 <= lodController.index)
            {
                return;
            }

            if (_instance == null)
            {
                // AddComponent runs Awake immediately, which sets _instance, so _instance is
                // usable on the next line.
                var managerObject = new GameObject("LODManager");
                managerObject.AddComponent<LODManager>();
            }

            if (_instance._lodControllers.Length <= _instance._lodControllerCount)
            {
                // Capacity grows from 0 to 4, then doubles (8, 16, ...), and is never below count
                // + 1.
                System.Array.Resize(ref _instance._lodControllers, System.Math.Max(System.Math.Max(_instance._lodControllers.Length * 2, 4), _instance._lodControllerCount + 1));
            }

            lodController.index = _instance._lodControllerCount;
            _instance._lodControllers[_instance._lodControllerCount++] = lodController;

            // Without a frustum, the controller is only stored. OnCameraControllerChange activates
            // the manager once a camera with a frustum appears.
            if (_instance._cameraFrustum != null)
            {
                _instance.Activate();

                if (updateControllerImmediately)
                {
                    lodController.UpdateLOD(_instance._cameraFrustum);
                }
            }
        }

        public static void RemoveLODController(LODController lodController)
        {
            // Unregistered controllers and a missing manager are ignored, so this is safe to call
            // repeatedly, for example from both OnBecameInvisible and OnDestroy.
            if (lodController.index < 0 || _instance == null)
            {
                return;
            }

            int index = lodController.index;
            lodController.index = -1;

            // Swap-remove: with 5 entries, removing index 1 moves the entry at 4 into slot 1 and
            // clears slot 4. The update queue is left only when the last remaining controller is
            // removed.
            LODController movingLODController = _instance._lodControllers[--_instance._lodControllerCount];
            if (movingLODController != lodController)
            {
                movingLODController.index = index;
                _instance._lodControllers[index] = movingLODController;
            }
            else if (_instance._lodControllerCount == 0)
            {
                _instance.Deactivate();
            }

            _instance._lodControllers[_instance._lodControllerCount] = null;
        }

        private void Awake()
        {
            _instance = this;
            // Starts with an empty array, so the first AddLODController grows it to 4.
            _lodControllers = Array< LODController >.empty;
            Game.Camera.CameraController.InstanceChangedEvent += OnCameraControllerChange;
            OnCameraControllerChange(CameraController.instance);
        }

        private void OnDestroy()
        {
            Deactivate();

            if (ReferenceEquals(_instance, this))
            {
                _instance = null;
            }

            Game.Camera.CameraController.InstanceChangedEvent -= OnCameraControllerChange;
            _cameraFrustum = null;
            _lodControllers = null;
        }

        private void OnCameraControllerChange(ICameraController cameraController)
        {
            // Falls back to Camera.main when no camera controller is given.
            UnityEngine.Camera camera = cameraController != null ? cameraController.camera : UnityEngine.Camera.main;
            if (camera != null)
            {
                _cameraFrustum = camera.GetComponent< CameraFrustum >();
                // Activates only with both a frustum and registered controllers. Every other
                // outcome leaves the update queue.
                if (_cameraFrustum != null && 0 < _lodControllerCount)
                {
                    Activate();
                    return;
                }
            }
            else
            {
                _cameraFrustum = null;
            }

            Deactivate();
        }

        private void Activate()
        {
            // Activate is guarded so that repeated calls from AddLODController do not restart the
            // frustum or enqueue twice.
            if (!UpdateQueue.IsUpdating(this))
            {
                _cameraFrustum.Start();
                UpdateQueue.AddToUpdateQueue(this);
            }
        }

        private void Deactivate()
        {
            UpdateQueue.RemoveFromUpdateQueue(this);
        }

        IUpdatable IUpdatable.next { get; set; }
        IUpdatable IUpdatable.prev { get; set; }

        /// <summary>
        /// Picks the per-frame budget from how far the camera moved since the last update.
        /// </summary>
        public virtual void DoUpdate()
        {
            float cameraMoveSqDistance = Vector3.SqrMagnitude(_cameraFrustum.cameraPosition - _cameraPosition);
            _cameraPosition = _cameraFrustum.cameraPosition;

            int processPerFrameCount;

            if (_fastCameraFrameMoveSqDistance < cameraMoveSqDistance)
            {
                if (_ultraFastCameraFrameMoveSqDistance < cameraMoveSqDistance)
                {
                    processPerFrameCount = _ultraFastProcessPerFrameCount;
                }
                else
                {
                    processPerFrameCount = _fastProcessPerFrameCount;
                }
            }
            else
            {
                processPerFrameCount = _regularProcessPerFrameCount;
            }

            // The budget is capped at the controller count, so each controller is updated at most
            // once per frame.
            if (_lodControllerCount < processPerFrameCount)
            {
                processPerFrameCount = _lodControllerCount;
            }

            // For example, with 50 controllers and a slow camera, 20 are updated per frame and a
            // full pass takes 3 frames.
            while (0 < processPerFrameCount--)
            {
                // Wraps at the live count, which also covers a cursor left past the end after
                // removals.
                if (_lodControllerCount <= _lodControllerIndex)
                {
                    _lodControllerIndex = 0;
                }

                _lodControllers[_lodControllerIndex++].UpdateLOD(_cameraFrustum);
            }
        }
    }
}
