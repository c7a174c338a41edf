/*
 * Builds and animates a laser beam mesh made of two crossed quads, one in the horizontal plane and
 * one in the vertical plane, both running along local Z. Awake caches the reciprocal of maxRange
 * and the per-unit width change. InitEnergyMesh fills vertex, UV, optional color and triangle
 * arrays at full range. UpdateEnergyMesh then moves only the four far-end vertices to the current
 * beam length and rescales their V coordinates and color. The arrays are kept as fields so each
 * update rewrites them in place and reassigns them to the mesh.
 */
using Game.Team;
using System;
using UnityEngine;

namespace Game.Weapon
{
	[AddComponentMenu("Game/Weapon/Laser")]
	public class Laser : EnergyMeshWeapon
	{
		/// <summary>
		/// Set in Awake so per-update code can multiply by it instead of dividing by maxRange.
		/// </summary>
		private float _invMaxRange;

		/// <summary>
		/// Width change per unit of length, so the width at length L is _startRayWidth + L * this
		/// value.
		/// </summary>
		private float _rayWidthScale;

		[SerializeField]
		private float _startRayWidth;

		[SerializeField]
		private float _endRayWidth;

		[SerializeField]
		private float _startHorizV;

		[SerializeField]
		private float _startVertV;

		/// <summary>
		/// The far-end V coordinate is this constant plus length times the matching scale, so the
		/// texture's V span follows the beam length.
		/// </summary>
		[SerializeField]
		private float _endHorizVConst;

		[SerializeField]
		private float _endHorizVScale;

		[SerializeField]
		private float _endVertVConst;

		[SerializeField]
		private float _endVertVScale;

		[SerializeField]
		private float _startRightU;

		[SerializeField]
		private float _startLeftU;

		[SerializeField]
		private float _startBottomU;

		[SerializeField]
		private float _startTopU;

		[SerializeField]
		private float _endRightU;

		[SerializeField]
		private float _endLeftU;

		[SerializeField]
		private float _endBottomU;

		[SerializeField]
		private float _endTopU;

		/// <summary>
		/// Read in order by UpdateColor, which stops at the first tier whose DamageMin exceeds the
		/// damage, so tiers are expected in ascending DamageMin.
		/// </summary>
		[SerializeField]
		private Laser.ColorByDamage[] _colorByDamage;

		private Color32 _startColor;

		private Color32 _maxRangeColor;

		private Vector3[] _vertices;

		private Vector2[] _uv;

		private Color32[] _colors;

		public Laser()
		{
		}

		protected override void Awake()
		{
			this._invMaxRange = 1f / this.maxRange;
			// For example, start width 0.1, end width 0.5 and maxRange 100 give 0.004 per unit, so
			// a 50-unit beam is 0.3 wide.
			this._rayWidthScale = (this._endRayWidth - this._startRayWidth) * this._invMaxRange;
			base.Awake();
		}

		protected override void InitEnergyMesh(Mesh mesh)
		{
			this.UpdateColor();
			// Vertices 0 to 3 form the horizontal quad and 4 to 7 the vertical quad; indices 0, 1,
			// 4 and 5 are the far-end corners that UpdateEnergyMesh moves.
			this._vertices = new Vector3[] { new Vector3(this._endRayWidth, 0f, this.maxRange), new Vector3(-this._endRayWidth, 0f, this.maxRange), new Vector3(-this._startRayWidth, 0f, 0f), new Vector3(this._startRayWidth, 0f, 0f), new Vector3(0f, -this._endRayWidth, this.maxRange), new Vector3(0f, this._endRayWidth, this.maxRange), new Vector3(0f, this._startRayWidth, 0f), new Vector3(0f, -this._startRayWidth, 0f) };
			mesh.vertices = this._vertices;
			float endHorizV = this._endHorizVConst + this.maxRange * this._endHorizVScale;
			float endVertV = this._endVertVConst + this.maxRange * this._endVertVScale;
			this._uv = new Vector2[] { new Vector2(this._endRightU, endHorizV), new Vector2(this._endLeftU, endHorizV), new Vector2(this._startLeftU, this._startHorizV), new Vector2(this._startRightU, this._startHorizV), new Vector2(this._endBottomU, endVertV), new Vector2(this._endTopU, endVertV), new Vector2(this._startTopU, this._startVertV), new Vector2(this._startBottomU, this._startVertV) };
			mesh.uv = this._uv;
			// Vertex colors are set only when the chosen start color has nonzero alpha; otherwise
			// _colors stays null and UpdateEnergyMesh skips color work.
			if (this._startColor.a > 0)
			{
				this._colors = new Color32[] { this._maxRangeColor, this._maxRangeColor, this._startColor, this._startColor, this._maxRangeColor, this._maxRangeColor, this._startColor, this._startColor };
				mesh.colors32 = this._colors;
			}
			// Two triangles per quad: 0-1-2 and 2-3-0, then 4-5-6 and 6-7-4.
			mesh.triangles = new Int32[] { 0, 1, 2, 2, 3, 0, 4, 5, 6, 6, 7, 4 };
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			this._vertices = null;
			this._uv = null;
		}

		protected override void UpdateEnergyMesh(float length, Mesh mesh)
		{
			float width = this._startRayWidth + length * this._rayWidthScale;
			this._vertices[0] = new Vector3(width, 0f, length);
			this._vertices[1] = new Vector3(-width, 0f, length);
			this._vertices[4] = new Vector3(0f, -width, length);
			this._vertices[5] = new Vector3(0f, width, length);
			mesh.vertices = this._vertices;
			float endV = this._endHorizVConst + length * this._endHorizVScale;
			this._uv[0].y = endV;
			this._uv[1].y = endV;
			endV = this._endVertVConst + length * this._endVertVScale;
			this._uv[4].y = endV;
			this._uv[5].y = endV;
			mesh.uv = this._uv;
			if (this._colors != null)
			{
				// The blend factor is length divided by maxRange, so a beam at half range is
				// colored halfway between the two colors; Color32.Lerp clamps the factor to 0..1.
				Color32 color = Color32.Lerp(this._startColor, this._maxRangeColor, length * this._invMaxRange);
				this._colors[0] = color;
				this._colors[1] = color;
				this._colors[4] = color;
				this._colors[5] = color;
				mesh.colors32 = this._colors;
			}
			// Bounds are recomputed because the far-end vertices moved.
			mesh.RecalculateBounds();
		}

		private void UpdateColor()
		{
			// With an empty or missing table the two color fields keep their current values.
			if (this._colorByDamage != null && this._colorByDamage.Length > 0)
			{
				Int32 index = 0;
				// Example: tiers with DamageMin 0, 50 and 100 and a damage of 70 end at index 1;
				// damage below the first tier still uses index 0.
				for (Int32 i = 0; i < this._colorByDamage.Length; i++)
				{
					if (this._damage < this._colorByDamage[i].DamageMin)
					{
						break;
					}
					index = i;
				}
				this._startColor = this._colorByDamage[index].StartRangeColor;
				this._maxRangeColor = this._colorByDamage[index].MaxRangeColor;
			}
		}

		[Serializable]
		private class ColorByDamage
		{
			public Int32 DamageMin;

			public Color32 StartRangeColor;

			public Color32 MaxRangeColor;

			public ColorByDamage()
			{
			}
		}
	}
}
