/*
 * Builds a ring-sector mesh of evenly spaced segments between a min and max angle and radius, and
 * shows a progress value by drawing triangles for only the leading segments. Start builds
 * vertices, UVs and colors once, computes the value-to-segment factor, and then sets the first
 * triangles. After that, floatValue rebuilds the triangles, min and max recompute the factor, and
 * color rewrites every vertex color. Before Start these setters only store their values. The
 * component owns the mesh and destroys it along with itself.
 */
using System;
using Game.Common;
using UnityEngine;
namespace Game.UI
{
	[AddComponentMenu("Game/UI/Sector Progress Bar")]
	[ExecuteInEditMode]
	public class SectorProgressBar : MonoBehaviour, IFloatValueDependent, IRangeDependent, IRangeRelated, IHasColor, IColorDependent
	{
		[SerializeField]
		private float _floatValue;
		[SerializeField]
		private float _min;
		[SerializeField]
		private float _max;
		[SerializeField]
		private int _segmentCount;
		/// <summary>
		/// Segments per unit of value. For example, 10 segments over a range of 0..200 gives 0.05,
		/// so a value of 128 maps to 6.4, which rounds to 6 shown segments.
		/// </summary>
		private float _rangeSegmentCountFactor;
		/// <summary>
		/// Number of segments drawn now. UpdateIndices compares against it and skips the rebuild
		/// when nothing changed, and it starts at 0.
		/// </summary>
		private int _currentLastSegment;
		/// <summary>
		/// Gates the setters until Start has created the mesh and the color array they write to.
		/// </summary>
		private bool _isStarted;
		[SerializeField]
		private float _minAngle;
		[SerializeField]
		private float _maxAngle;
		[SerializeField]
		private Vector2 _startLowUV;
		[SerializeField]
		private Vector2 _startHiUV;
		[SerializeField]
		private Vector2 _endLowUV;
		[SerializeField]
		private Vector2 _endHiUV;
		[SerializeField]
		private bool _isArcUV;
		[SerializeField]
		private Vector2 _centerUV;
		[SerializeField]
		private bool _tileBySegment;
		[SerializeField]
		private Color32 _color;
		[SerializeField]
		private float _minRadius;
		[SerializeField]
		private float _maxRadius;
		/// <summary>
		/// Kept so a color change can rewrite every vertex without rebuilding the mesh.
		/// </summary>
		private Color32[] _colors;
		public float min
		{
			get
			{
				return _min;
			}
			set
			{
				_min = value;
				if (_isStarted)
				{
					UpdateRangeSegmentCountFactor();
				}
			}
		}
		public float max
		{
			get
			{
				return _max;
			}
			set
			{
				_max = value;
				if (_isStarted)
				{
					UpdateRangeSegmentCountFactor();
				}
			}
		}
		public float floatValue
		{
			get
			{
				return _floatValue;
			}
			set
			{
				_floatValue = value;
				if (_isStarted)
				{
					UpdateIndices();
				}
			}
		}
		public int segmentCount
		{
			get
			{
				return _segmentCount;
			}
		}
		public float minAngle
		{
			get
			{
				return _minAngle;
			}
		}
		public float maxAngle
		{
			get
			{
				return _maxAngle;
			}
		}
		public Color32 color
		{
			get
			{
				return _color;
			}
			set
			{
				_color = value;
				if (_isStarted)
				{
					// Every vertex gets the same color, then the whole array is pushed back to the
					// mesh.
					for (int i = 0; i < _colors.Length; i++)
					{
						_colors[i] = value;
					}
					mesh.colors32 = _colors;
				}
			}
		}
		protected Mesh mesh { get; private set; }
		protected int currentLastSegment
		{
			get
			{
				return _currentLastSegment;
			}
		}
		protected virtual void Start()
		{
			MakeMesh();
			UpdateRangeSegmentCountFactor();
			// Only a value above zero triggers the first triangle build here; otherwise the mesh
			// starts with no triangles.
			if (0f < _floatValue)
			{
				UpdateIndices();
			}
			// Set last, so the setters start acting only once the mesh, colors and factor all
			// exist.
			_isStarted = true;
		}
		private void OnDestroy()
		{
			if (mesh != null)
			{
				UnityEngine.Object.Destroy(mesh);
			}
			mesh = null;
			_isStarted = false;
		}
		private void UpdateRangeSegmentCountFactor()
		{
			// With max equal to min, float division makes this factor infinite.
			_rangeSegmentCountFactor = (float)_segmentCount / (_max - _min);
		}
		private void MakeMesh()
		{
			// Each of the segmentCount + 1 boundaries has an inner and an outer vertex, so 10
			// segments give 22 vertices.
			int vertexCount = _segmentCount * 2 + 2;
			Vector3[] vertices = new Vector3[vertexCount];
			Vector2[] uvs = new Vector2[vertexCount];
			_colors = new Color32[vertexCount];
			// With zero segments, the two vertices stay at their default zero values and no arc is
			// built.
			if (0 < _segmentCount)
			{
				float segmentFraction = 1f / (float)_segmentCount;
				Vector2 startLowUV = _startLowUV;
				Vector2 startHiUV = _startHiUV;
				Vector2 lowUVStep = _endLowUV - _startLowUV;
				Vector2 hiUVStep = _endHiUV - _startHiUV;
				float uvStepSign;
				// When tiling, the UV step stays full length and flips sign at each boundary, so
				// UVs alternate between start and end and the texture repeats per segment.
				// Otherwise they interpolate from start to end across the whole arc.
				if (_tileBySegment)
				{
					uvStepSign = -1f;
				}
				else
				{
					lowUVStep *= segmentFraction;
					hiUVStep *= segmentFraction;
					uvStepSign = 1f;
				}
				// In arc mode, the x of each UV pair is an angle in degrees and y is a radius
				// around _centerUV. The angle is converted to radians here and turned into
				// coordinates in the loop.
				if (_isArcUV)
				{
					startLowUV.x *= Mathf.Deg2Rad;
					startHiUV.x *= Mathf.Deg2Rad;
					lowUVStep.x *= Mathf.Deg2Rad;
					hiUVStep.x *= Mathf.Deg2Rad;
				}
				float angle = _minAngle * Mathf.Deg2Rad;
				float angleStep = (_maxAngle - _minAngle) * segmentFraction * Mathf.Deg2Rad;
				int edgeCount = 0;
				int innerIndex = 0;
				// Inner vertices land on even indices and outer ones on odd indices. The break
				// comes after the segmentCount + 1th boundary is written, so the loop never steps
				// past the last edge.
				while (true)
				{
					float cos = Mathf.Cos(angle);
					float sin = Mathf.Sin(angle);
					vertices[innerIndex] = new Vector3(cos * _minRadius, sin * _minRadius, 0f);
					_colors[innerIndex] = _color;
					int outerIndex = innerIndex + 1;
					vertices[outerIndex] = new Vector3(cos * _maxRadius, sin * _maxRadius, 0f);
					_colors[outerIndex] = _color;
					if (_isArcUV)
					{
						uvs[innerIndex] = new Vector2(_centerUV.x + Mathf.Cos(startLowUV.x) * startLowUV.y, _centerUV.y + Mathf.Sin(startLowUV.x) * startLowUV.y);
						uvs[outerIndex] = new Vector2(_centerUV.x + Mathf.Cos(startHiUV.x) * startHiUV.y, _centerUV.y + Mathf.Sin(startHiUV.x) * startHiUV.y);
					}
					else
					{
						uvs[innerIndex] = startLowUV;
						uvs[outerIndex] = startHiUV;
					}
					if (_segmentCount < ++edgeCount)
					{
						break;
					}
					innerIndex = outerIndex + 1;
					angle += angleStep;
					startLowUV += lowUVStep;
					lowUVStep *= uvStepSign;
					startHiUV += hiUVStep;
					hiUVStep *= uvStepSign;
				}
			}
			mesh = new Mesh
			{
				hideFlags = HideFlags.DontSave
			};
			mesh.name = "SectorProgressBarMesh";
			mesh.MarkDynamic();
			mesh.vertices = vertices;
			mesh.uv = uvs;
			mesh.colors32 = _colors;
			MeshFilter meshFilter = GetComponent<MeshFilter>();
			if (meshFilter == null)
			{
				meshFilter = base.gameObject.AddComponent<MeshFilter>();
			}
			meshFilter.mesh = mesh;
		}
		protected virtual bool UpdateIndices()
		{
			// The value is clamped to 0..segmentCount, so values outside min..max show an empty or
			// a full bar.
			int shownSegments = Mathf.RoundToInt((_floatValue - _min) * _rangeSegmentCountFactor);
			if (_segmentCount < shownSegments)
			{
				shownSegments = _segmentCount;
			}
			else if (shownSegments < 0)
			{
				shownSegments = 0;
			}
			// Triangles are rebuilt only when the shown count changes, so small value changes
			// within one segment cost nothing.
			if (shownSegments != _currentLastSegment)
			{
				_currentLastSegment = shownSegments;
				int[] triangles;
				if (0 < shownSegments)
				{
					// Two triangles per shown segment, which is six indices each.
					triangles = new int[shownSegments * 2 * 3];
					int triangleIndex = 0;
					int vertexIndex = 0;
					int vertexEnd = shownSegments * 2;
					while (vertexIndex < vertexEnd)
					{
						// Each quad joins the current edge pair (vertexIndex, vertexIndex+1) to the next
						// (vertexIndex+2, vertexIndex+3) as two triangles.
						triangles[triangleIndex++] = vertexIndex + 1;
						triangles[triangleIndex++] = vertexIndex;
						triangles[triangleIndex++] = vertexIndex + 3;
						triangles[triangleIndex++] = vertexIndex + 3;
						triangles[triangleIndex++] = vertexIndex;
						triangles[triangleIndex++] = vertexIndex + 2;
						vertexIndex += 2;
					}
				}
				else
				{
					// With no segments shown, three zero indices form a single degenerate
					// triangle, so nothing visible is drawn.
					triangles = new int[3];
				}
				mesh.triangles = triangles;
				// Returns true only when the triangles were replaced, so overrides can react to a
				// visible change.
				return true;
			}
			return false;
		}
	}
}
