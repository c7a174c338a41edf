using System.Collections.Generic;
using Game.LOD;
using UnityEngine;

namespace Game.MeshTools
{
	/// <summary>
	/// Draws an actor and the parts attached to it as one skinned mesh per level of detail: the
	/// meshes of an attached part (its mesh filters on the attach layers) are added to each
	/// level's mesh, each bound to its own transform as a bone, and the part's own renderers are
	/// switched off; detaching gives them back. Only the level the LOD controller shows is drawn.
	/// </summary>
	public class CombinedMeshController : MonoBehaviour
	{
		[SerializeField]
		protected SkinnedMeshRenderer _skinnedMeshRenderer;
		[SerializeField]
		protected Transform _rootBone;
		[SerializeField]
		protected LODController _lodController;
		[SerializeField]
		protected Transform _baseRoot;
		[SerializeField]
		protected CombinedMeshLOD[] _combinedMeshLODs = new CombinedMeshLOD[0];

		protected int _attachLayerMask = ~0;

		private readonly List<Transform> _attached = new List<Transform>();
		private Transform[][] _lodBones = new Transform[0][];
		private int _currentLOD;
		private bool _isInitialized;

		public SkinnedMeshRenderer skinnedMeshRenderer
		{
			get
			{
				var lod = GetLOD(_currentLOD);
				return lod != null && lod.renderer != null ? lod.renderer : _skinnedMeshRenderer;
			}
		}

		public int currentMeshLODIndex { get { return _currentLOD; } }

		protected virtual void Awake()
		{
		}

		protected virtual void Start()
		{
			Init();
		}

		/// <summary>
		/// Takes each level's starting mesh and follows the LOD controller; later calls do nothing.
		/// </summary>
		protected void Init()
		{
			if (_isInitialized)
				return;
			_isInitialized = true;

			if (_combinedMeshLODs.Length == 0 && _skinnedMeshRenderer != null)
				_combinedMeshLODs = new[] { new CombinedMeshLOD(0, null, _skinnedMeshRenderer) };

			_lodBones = new Transform[_combinedMeshLODs.Length][];
			for (int i = 0; i < _combinedMeshLODs.Length; i++)
			{
				var lod = _combinedMeshLODs[i];
				if (lod == null || lod.renderer == null)
					continue;
				if (lod.baseMesh == null)
					lod.baseMesh = lod.renderer.sharedMesh;
				_lodBones[i] = lod.renderer.bones;
			}

			if (_lodController != null)
			{
				_lodController.LODChangedEvent += OnLODChanged;
				_currentLOD = Mathf.Clamp(_lodController.lod, 0, Mathf.Max(0, _combinedMeshLODs.Length - 1));
			}
			ShowLOD(_currentLOD);
		}

		public void Attach(Transform root)
		{
			if (root == null || _attached.Contains(root))
				return;
			Init();
			_attached.Add(root);
			SetPartRenderersEnabled(root, false);
			Rebuild();
		}

		public void Detach(Transform root)
		{
			if (root == null || !_attached.Remove(root))
				return;
			SetPartRenderersEnabled(root, true);
			Rebuild();
		}

		/// <summary>
		/// The combined mesh of a level and the bones its vertices are bound to (null for a level
		/// that does not exist).
		/// </summary>
		public Transform[] GetCombinedMeshAndBones(int lodIndex, out Mesh mesh)
		{
			var lod = GetLOD(lodIndex);
			if (lod == null || lod.renderer == null)
			{
				mesh = null;
				return null;
			}
			mesh = lod.renderer.sharedMesh;
			return lod.renderer.bones;
		}

		protected virtual void OnDestroy()
		{
			if (_lodController != null)
				_lodController.LODChangedEvent -= OnLODChanged;
			_attached.Clear();
		}

		private CombinedMeshLOD GetLOD(int index)
		{
			return 0 <= index && index < _combinedMeshLODs.Length ? _combinedMeshLODs[index] : null;
		}

		private void OnLODChanged(int lod, int previousLod, bool isVisible)
		{
			_currentLOD = Mathf.Clamp(lod, 0, Mathf.Max(0, _combinedMeshLODs.Length - 1));
			ShowLOD(_currentLOD);
		}

		private void ShowLOD(int index)
		{
			for (int i = 0; i < _combinedMeshLODs.Length; i++)
			{
				var lod = _combinedMeshLODs[i];
				if (lod != null && lod.renderer != null)
					lod.renderer.enabled = i == index;
			}
		}

		private bool IsOnAttachLayer(GameObject part)
		{
			return ((1 << part.layer) & _attachLayerMask) != 0;
		}

		private void SetPartRenderersEnabled(Transform root, bool isEnabled)
		{
			foreach (var filter in root.GetComponentsInChildren<MeshFilter>(true))
			{
				if (!IsOnAttachLayer(filter.gameObject))
					continue;
				var renderer = filter.GetComponent<MeshRenderer>();
				if (renderer != null)
					renderer.enabled = isEnabled;
			}
		}

		/// <summary>
		/// Each level's mesh is its starting mesh followed by the attached parts' meshes, moved
		/// into the renderer's space; each part mesh is bound to a bone of its own.
		/// </summary>
		private void Rebuild()
		{
			for (int i = 0; i < _combinedMeshLODs.Length; i++)
			{
				var lod = _combinedMeshLODs[i];
				if (lod == null || lod.renderer == null)
					continue;

				var vertices = new List<Vector3>();
				var triangles = new List<int>();
				var bones = new List<Transform>(_lodBones[i] ?? new Transform[0]);
				if (bones.Count == 0 && _rootBone != null)
					bones.Add(_rootBone);

				if (lod.baseMesh != null)
				{
					vertices.AddRange(lod.baseMesh.vertices);
					triangles.AddRange(lod.baseMesh.triangles);
				}

				Matrix4x4 toRenderer = lod.renderer.transform.worldToLocalMatrix;
				for (int a = 0; a < _attached.Count; a++)
				{
					if (_attached[a] == null)
						continue;
					foreach (var filter in _attached[a].GetComponentsInChildren<MeshFilter>(true))
					{
						if (filter.sharedMesh == null || !IsOnAttachLayer(filter.gameObject))
							continue;
						Matrix4x4 toLocal = toRenderer * filter.transform.localToWorldMatrix;
						int offset = vertices.Count;
						foreach (var vertex in filter.sharedMesh.vertices)
							vertices.Add(toLocal.MultiplyPoint3x4(vertex));
						foreach (var index in filter.sharedMesh.triangles)
							triangles.Add(offset + index);
						bones.Add(filter.transform);
					}
				}

				var combined = new Mesh();
				combined.name = name + "_combined_" + i;
				combined.vertices = vertices.ToArray();
				combined.triangles = triangles.ToArray();
				lod.renderer.sharedMesh = combined;
				lod.renderer.bones = bones.ToArray();
			}
		}
	}
}
