/*
 * Builds and reshapes a jagged ribbon mesh for an energy beam. Each cross-section is a ring of
 * four vertices, a horizontal pair and a vertical pair, which form two crossed strips along local
 * z. InitEnergyMesh allocates fixed-size vertex, UV, color, fade and triangle buffers sized from
 * maxRange and _segmentLength. UpdateEnergyMesh, called by the base class on each shot with the
 * beam length, rewrites the positions with random sideways and vertical drift and collapses unused
 * rings onto the end point.
 */
using Game.Damage;
using UnityEngine;

namespace Game.Weapon
{
	[AddComponentMenu("Game/Weapon/EnergyArc")]
	public class EnergyArc : EnergyMeshWeapon
	{
		[SerializeField]
		float _startSegmentWidth;
		[SerializeField]
		float _startSegmentLength;
		[SerializeField]
		float _segmentWidth;
		[SerializeField]
		float _segmentLength;
		[SerializeField]
		float _endSegmentWidth;
		[SerializeField]
		float _endSegmentLength;
		[SerializeField]
		float _pathCorrection;
		[SerializeField]
		float _distanceFactorOffset;
		[SerializeField]
		float _distanceFactorScale;
		[SerializeField]
		float _horizForceMin;
		[SerializeField]
		float _horizForceRange;
		[SerializeField]
		float _horizForceIntervalMin;
		[SerializeField]
		float _horizForceIntervalRange;
		[SerializeField]
		float _vertForceMin;
		[SerializeField]
		float _vertForceRange;
		[SerializeField]
		float _vertForceIntervalMin;
		[SerializeField]
		float _vertForceIntervalRange;
		[SerializeField]
		float _texLeftU;
		[SerializeField]
		float _texRightU;
		[SerializeField]
		float _texStartV;
		[SerializeField]
		float _texVLengthScale;
		[SerializeField]
		Color32 _startColor;
		[SerializeField]
		Color32 _color;
		[SerializeField]
		bool _fadeOutEnabled;
		float _invAttenuationTime;
		Vector3[] _vertices;
		Vector2[] _attenuationParams;

		protected override void SetEnergyMeshDeactivationDelay(float value)
		{
			base.SetEnergyMeshDeactivationDelay(value);
			// Reciprocal stored for the per-vertex fade data; a delay of 0 gives infinity.
			_invAttenuationTime = 1f / value;
		}

		protected override void InitEnergyMesh(Mesh mesh)
		{
			// E.g. maxRange 30 and segment 2 give 15 middle rings plus start and end rings: 15*4 +
			// 8 = 68 vertices.
			_vertices = new Vector3[((int)(maxRange / _segmentLength)) * 4 + 8];
			_vertices[0] = new Vector3(-_startSegmentWidth, 0f, 0f);
			_vertices[1] = new Vector3(_startSegmentWidth, 0f, 0f);
			_vertices[2] = new Vector3(0f, -_startSegmentWidth, 0f);
			_vertices[3] = new Vector3(0f, _startSegmentWidth, 0f);
			mesh.vertices = _vertices;

			Vector2[] uvs = new Vector2[_vertices.Length];
			uvs[0] = new Vector2(_texLeftU, _texStartV);
			uvs[1] = new Vector2(_texRightU, _texStartV);
			uvs[2] = new Vector2(_texLeftU, _texStartV);
			uvs[3] = new Vector2(_texRightU, _texStartV);
			float v = _texStartV;
			// Each ring's V advances by segmentLength*_texVLengthScale, laid out for the full
			// buffer regardless of the actual beam length.
			for (int i = 4; i < uvs.Length;)
			{
				v += _segmentLength * _texVLengthScale;
				uvs[i++] = new Vector2(_texLeftU, v);
				uvs[i++] = new Vector2(_texRightU, v);
				uvs[i++] = new Vector2(_texLeftU, v);
				uvs[i++] = new Vector2(_texRightU, v);
			}
			mesh.uv = uvs;

			if (_fadeOutEnabled)
			{
				_attenuationParams = new Vector2[_vertices.Length];
				// Zeros for now; filled on each shot in UpdateEnergyMesh.
				mesh.uv2 = _attenuationParams;
			}

			// Vertex colors are written only when _color has nonzero alpha.
			if (_color.a != 0)
			{
				Color32[] colors = new Color32[_vertices.Length];
				colors[0] = _startColor;
				colors[1] = _startColor;
				colors[2] = _startColor;
				colors[3] = _startColor;
				for (int i = 4; i < colors.Length; i++)
					colors[i] = _color;
				mesh.colors32 = colors;
			}

			// Twelve indices join each ring to the next, two triangles per strip; e.g. 15*12 + 12
			// = 192 indices link all 17 rings of the 68-vertex example.
			int[] triangles = new int[((int)(maxRange / _segmentLength)) * 12 + 12];
			for (int j = 0, i = 0; j < triangles.Length;)
			{
				// The first six indices join horizontal vertices i, i+1 to i+4, i+5; the next six
				// join the vertical pair i+2, i+3 to i+6, i+7.
				triangles[j++] = i;
				triangles[j++] = i + 5;
				triangles[j++] = i + 4;
				triangles[j++] = i;
				triangles[j++] = i + 1;
				triangles[j++] = i + 5;
				triangles[j++] = i + 2;
				triangles[j++] = i + 7;
				triangles[j++] = i + 6;
				triangles[j++] = i + 2;
				triangles[j++] = i + 3;
				triangles[j++] = i + 7;
				i += 4;
			}
			mesh.triangles = triangles;
		}

		protected override void UpdateEnergyMesh(float length, Mesh mesh)
		{
			int vertexIndex;
			// Beams no longer than the start segment get no middle rings, and the end ring is
			// written at index 4.
			if (_startSegmentLength < length)
			{
				float horizInterval = _horizForceIntervalMin + Random.value * _horizForceIntervalRange;
				float vertInterval = _vertForceIntervalMin + Random.value * _vertForceIntervalRange;

				// A random sign picks the first sideways direction; the first force uses -sign and
				// later forces alternate.
				var sign = Mathf.Sign(Random.value - 0.5f);
				float horizForceX = (_horizForceMin + Random.value * _horizForceRange) * -sign;
				float vertForceY = _vertForceMin + Random.value * _vertForceRange;

				float x = horizForceX;
				float y = vertForceY;

				float directX = x;
				float directY = y;

				_vertices[4] = new Vector3(directX - _segmentWidth, directY, _startSegmentLength);
				_vertices[5] = new Vector3(directX + _segmentWidth, directY, _startSegmentLength);
				_vertices[6] = new Vector3(directX, directY - _segmentWidth, _startSegmentLength);
				_vertices[7] = new Vector3(directX, directY + _segmentWidth, _startSegmentLength);
				vertexIndex = 8;

				float nextPosition = _startSegmentLength + _segmentLength;
				float invLength = 1f / length;

				var endPosition = length - _endSegmentLength;
				// Rings are placed every _segmentLength until within _endSegmentLength of the end.
				while (nextPosition <= endPosition)
				{
					// Passing the interval picks a new sideways force with flipped sign, so the
					// path zigzags.
					if (horizInterval < nextPosition)
					{
						horizForceX = (_horizForceMin + Random.value * _horizForceRange) * sign;
						horizInterval += _horizForceIntervalMin + Random.value * _horizForceIntervalRange;
						sign = -sign;
					}

					if (vertInterval < nextPosition)
					{
						vertForceY = _vertForceMin + Random.value * _vertForceRange;
						vertInterval += _vertForceIntervalMin + Random.value * _vertForceIntervalRange;
					}

					// factor = (1 - (p/L - offset)^4 * scale) * correction; e.g. offset 0.5 and
					// scale 16 give the full correction at mid-beam and 0 at p/L = 1, pulling the
					// arc back onto the axis.
					float distanceFactor = nextPosition * invLength - _distanceFactorOffset;
				   
					distanceFactor *= distanceFactor;
					distanceFactor = (1f - distanceFactor * distanceFactor * _distanceFactorScale) * _pathCorrection;

					x += horizForceX;
					// x accumulates the forces while distanceFactor damps the drawn offset.
					directX = (directX + x) * distanceFactor;

					y += vertForceY;
					directY = (directY + y) * distanceFactor;

					_vertices[vertexIndex++] = new Vector3(directX - _segmentWidth, directY, nextPosition);
					_vertices[vertexIndex++] = new Vector3(directX + _segmentWidth, directY, nextPosition);
					_vertices[vertexIndex++] = new Vector3(directX, directY - _segmentWidth, nextPosition);
					_vertices[vertexIndex++] = new Vector3(directX, directY + _segmentWidth, nextPosition);

					nextPosition += _segmentLength;
				}
			}
			else
				vertexIndex = 4;

			// The end ring is centered on the axis at full length, so the arc meets the hit point.
			_vertices[vertexIndex++] = new Vector3(-_endSegmentWidth, 0f, length);
			_vertices[vertexIndex++] = new Vector3(_endSegmentWidth, 0f, length);
			_vertices[vertexIndex++] = new Vector3(0f, -_endSegmentWidth, length);
			_vertices[vertexIndex++] = new Vector3(0f, _endSegmentWidth, length);

			if (_fadeOutEnabled)
			{
				// Every used vertex gets the fade-end time and the inverse of the fade duration.
				var attenuationParam = new Vector2(Time.timeSinceLevelLoad + energyMeshDeactivationDelay, _invAttenuationTime);
				for (int i = 0; i < vertexIndex; i++)
					_attenuationParams[i] = attenuationParam;
				mesh.uv2 = _attenuationParams;
			}

			Vector3 endPos = new Vector3(0f, 0f, length);
			// Unused rings collapse onto the end point so they add no length.
			for (; vertexIndex < _vertices.Length; vertexIndex++)
				_vertices[vertexIndex] = endPos;

			mesh.vertices = _vertices;
			// Bounds are recomputed because the vertices moved.
			mesh.RecalculateBounds();
		}
	}
}
