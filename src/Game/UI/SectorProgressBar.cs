using System;
using Game.Common;
using UnityEngine;
namespace Game.UI
{
	/// <summary>
	/// Builds a ring-sector strip mesh of segmentCount quads and shows the first N quads in
	/// proportion to floatValue within min..max.
	/// </summary>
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
		private float _rangeSegmentCountFactor;
		private int _currentLastSegment;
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
				// Before Start no mesh exists, so setters only store the value and Start applies
				// it.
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
			// A fresh mesh has no triangles and _currentLastSegment starts at 0, so a value at or
			// below zero already draws nothing.
			if (0f < _floatValue)
			{
				UpdateIndices();
			}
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
			// Segments per unit of value. Example: 10 segments over 0..200 gives 0.05, so a value
			// of 130 shows 7 segments. Equal min and max divides by zero.
			_rangeSegmentCountFactor = (float)_segmentCount / (_max - _min);
		}
		private void MakeMesh()
		{
			// Two vertices (inner and outer radius) per segment edge, so segmentCount+1 edges.
			int num = _segmentCount * 2 + 2;
			Vector3[] array = new Vector3[num];
			Vector2[] array2 = new Vector2[num];
			_colors = new Color32[num];
			if (0 < _segmentCount)
			{
				float num2 = 1f / (float)_segmentCount;
				Vector2 startLowUV = _startLowUV;
				Vector2 startHiUV = _startHiUV;
				Vector2 vector = _endLowUV - _startLowUV;
				Vector2 vector2 = _endHiUV - _startHiUV;
				float num3;
				if (_tileBySegment)
				{
					// Tiling mode steps the UV delta forward then flips its sign each edge, so UVs
					// alternate start, end, start and every segment maps the whole texture span.
					num3 = -1f;
				}
				else
				{
					vector *= num2;
					vector2 *= num2;
					num3 = 1f;
				}
				if (_isArcUV)
				{
					// In arc mode the UV x is an angle in degrees and y a radius around centerUV.
					startLowUV.x *= (float)Math.PI / 180f;
					startHiUV.x *= (float)Math.PI / 180f;
					vector.x *= (float)Math.PI / 180f;
					vector2.x *= (float)Math.PI / 180f;
				}
				float num4 = _minAngle * ((float)Math.PI / 180f);
				float num5 = (_maxAngle - _minAngle) * num2 * ((float)Math.PI / 180f);
				int num6 = 0;
				int num7 = 0;
				while (true)
				{
					float num8 = Mathf.Cos(num4);
					float num9 = Mathf.Sin(num4);
					array[num7] = new Vector3(num8 * _minRadius, num9 * _minRadius, 0f);
					_colors[num7] = _color;
					int num10 = num7 + 1;
					array[num10] = new Vector3(num8 * _maxRadius, num9 * _maxRadius, 0f);
					_colors[num10] = _color;
					if (_isArcUV)
					{
						array2[num7] = new Vector2(_centerUV.x + Mathf.Cos(startLowUV.x) * startLowUV.y, _centerUV.y + Mathf.Sin(startLowUV.x) * startLowUV.y);
						array2[num10] = new Vector2(_centerUV.x + Mathf.Cos(startHiUV.x) * startHiUV.y, _centerUV.y + Mathf.Sin(startHiUV.x) * startHiUV.y);
					}
					else
					{
						array2[num7] = startLowUV;
						array2[num10] = startHiUV;
					}
					// Runs segmentCount+1 times so the closing edge is emitted before leaving.
					if (_segmentCount < ++num6)
					{
						break;
					}
					num7 = num10 + 1;
					num4 += num5;
					startLowUV += vector;
					vector *= num3;
					startHiUV += vector2;
					vector2 *= num3;
				}
			}
			mesh = new Mesh
			{
				hideFlags = HideFlags.DontSave
			};
			mesh.name = "SectorProgressBarMesh";
			// Flagged dynamic because triangles are rewritten whenever the shown segment count
			// changes.
			mesh.MarkDynamic();
			mesh.vertices = array;
			mesh.uv = array2;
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
			// Rounded and clamped to 0..segmentCount; the mesh is only rebuilt when that count
			// changes, and the return says whether it did.
			int num = Mathf.RoundToInt((_floatValue - _min) * _rangeSegmentCountFactor);
			if (_segmentCount < num)
			{
				num = _segmentCount;
			}
			else if (num < 0)
			{
				num = 0;
			}
			if (num != _currentLastSegment)
			{
				_currentLastSegment = num;
				int[] triangles;
				if (0 < num)
				{
					triangles = new int[num * 2 * 3];
					int num2 = 0;
					int num3 = 0;
					int num4 = num * 2;
					while (num3 < num4)
					{
						// Each quad joins the current edge pair (num3, num3+1) to the next
						// (num3+2, num3+3) as two triangles.
						triangles[num2++] = num3 + 1;
						triangles[num2++] = num3;
						triangles[num2++] = num3 + 3;
						triangles[num2++] = num3 + 3;
						triangles[num2++] = num3;
						triangles[num2++] = num3 + 2;
						num3 += 2;
					}
				}
				else
				{
					// Three zero indices form a degenerate triangle, so nothing is drawn while
					// keeping a non-empty index list.
					triangles = new int[3];
				}
				mesh.triangles = triangles;
				return true;
			}
			return false;
		}
	}
}
