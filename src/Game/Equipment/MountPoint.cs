/*
 * Records a mount transform's parent and local pose once, so equipment roots can later be parented
 * there with that pose plus an offset. Mounting detaches any previously mounted root. Being a
 * struct, Mount on a copy does not update the stored _mountedRoot.
 */
namespace Game.Equipment
{
	using UnityEngine;

    public struct MountPoint
    {
        private readonly Vector3 _localPosition;
        private readonly Quaternion _localRotation;
        private readonly Vector3 _localScale;

        private Transform _mountedRoot;
        private Transform _parent;

		/// <summary>
		/// The pose is a snapshot. Later changes to the source transform are not followed.
		/// </summary>
		public MountPoint (Transform mountPointTransform)
        {
            _mountedRoot = null;

			_parent = mountPointTransform.parent;
			_localPosition = mountPointTransform.localPosition;
			_localRotation = mountPointTransform.localRotation;
			_localScale = mountPointTransform.localScale;
        }

		/// <summary>
		/// Forgets the mounted root without detaching it. It also nulls _parent, which
		/// mountPosition requires.
		/// </summary>
		public void Clear ()
        {
            _mountedRoot = null;
            _parent = null;
        }

        public Vector3 mountPosition
        {
            get { return _parent.TransformPoint(_localPosition); }
        }

        /// <summary>
        /// Passing null only detaches the current root. The offset is added to the stored local
        /// position.
        /// </summary>
        public void Mount(Transform mountingRoot, Vector3 offset)
        {
			if (_mountedRoot != null)
            {
                _mountedRoot.parent = null;
            }

            if (mountingRoot != null)
            {
                mountingRoot.parent = _parent;
                mountingRoot.localPosition = _localPosition + offset;
                mountingRoot.localRotation = _localRotation;
                mountingRoot.localScale = _localScale;

                _mountedRoot = mountingRoot;
            }
            else
            {
                _mountedRoot = null;
            }
        }
    }
}
