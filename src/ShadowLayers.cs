/*
 * Sorts meshes into shadow layers by how large their bounding box looks from the first directional
 * light found. Each box is projected onto a plane through the light, and its area is compared
 * against four thresholds. UpdateLayers moves objects already on a shadow layer into the matching
 * layer and adds those layers to the light's culling mask. OnDrawGizmos colours every mesh by the
 * band it would fall in, whatever its layer. BoundingBox does the projection.
 */
using UnityEngine;

public class ShadowLayers : MonoBehaviour
{
	private const string PrefabPath = "";

	/// <summary>
	/// Bands are: area up to 40 is NoShadows, up to 120 is Detailed, up to 220 is Near, up to 400
	/// is Middle, and above that is Far. For example, an area of 150 lands in Near.
	/// </summary>
	public float NoShadowArea = 40;

	public float DetailedShadowArea = 120;

    public float NearShadowArea = 220;

    public float MiddleShadowArea = 400;

	public static bool ShowShadowLayers { get; set; }

	/// <summary>
	/// This scans every light in the scene on each access and returns the first directional one. It
	/// returns null when there is none.
	/// </summary>
	private Light ShadowLight
	{
		get
		{
			var lights = FindObjectsOfType<Light>();

			for (var i = 0; i < lights.Length; i++)
			{
				if (lights[i].type == LightType.Directional)
				{
					return lights[i];
				}
			}

			return null;
		}
	}

	private void UpdateLayers()
	{
		var light = this.ShadowLight;
		if (!light)
		{
			return;
		}

		// Adds the four shadow layers to the light's culling mask; NoShadow is left out.
		light.cullingMask |= 1 << ShadowLayer.DetailedShadows;
		light.cullingMask |= 1 << ShadowLayer.NearShadows;
		light.cullingMask |= 1 << ShadowLayer.MiddleShadows;
		light.cullingMask |= 1 << ShadowLayer.FarShadows;

		// The plane passes through the light with the light's forward as its normal. The light's
		// right and up serve as 2D axes on that plane.
		var plane = new Plane(light.transform.forward, light.transform.position);
		var projectionOrigin = light.transform.position;
		var projectionRightAxis = light.transform.right;
		var projectionUpAxis = light.transform.up;

		// Debug
		var noShadowsCount = 0;
		var detailedShadowsCount = 0;
		var nearShadowsCount = 0;
        var middleShadowsCount = 0;
        var farShadowsCount = 0;


		// This builds a layer mask from the shadow layer indices.
		var shadowLayers = (1 << ShadowLayer.FarShadows) | (1 << ShadowLayer.DetailedShadows) | (1 << ShadowLayer.MiddleShadows) | (1 << ShadowLayer.NearShadows);
		var meshRenderers = FindObjectsOfType<MeshRenderer>();
		for (var i = 0; i < meshRenderers.Length; i++)
		{
			var meshFilter = meshRenderers[i].GetComponent<MeshFilter>();
			if (!meshFilter)
			{
				continue;
			}
			if (!meshFilter.sharedMesh)
			{
				continue;
			}
			if (!meshFilter.transform)
			{
				continue;
			}

			// The mask has no NoShadow bit, so objects moved to NoShadows by an earlier pass are
			// skipped from then on.
			if (((1 << meshFilter.gameObject.layer) & shadowLayers) == 0)
			{
				continue;
			}

			var colliders = meshRenderers[i].GetComponents<Collider>();
			foreach (var col in colliders)
			{
				continue;
			}

			var area = BoundingBox.GetProjectionArea(
				plane,
				projectionOrigin,
				projectionRightAxis,
				projectionUpAxis,
				meshFilter.sharedMesh.bounds,
				meshFilter.transform.localToWorldMatrix
			);
			

			// The first threshold the area does not exceed picks the layer. Equal values fall into
			// the lower band.
			if (area <= NoShadowArea)
			{
				meshFilter.gameObject.layer = ShadowLayer.NoShadows;
				noShadowsCount++;
			}
			else if (area <= DetailedShadowArea)
			{
				meshFilter.gameObject.layer = ShadowLayer.DetailedShadows;
				detailedShadowsCount++;
			}
			else if (area <= NearShadowArea)
			{
				meshFilter.gameObject.layer = ShadowLayer.NearShadows;
				nearShadowsCount++;
			}
			else if (area <= MiddleShadowArea)
			{
				meshFilter.gameObject.layer = ShadowLayer.MiddleShadows;
				middleShadowsCount++;
			}
			else
			{
				meshFilter.gameObject.layer = ShadowLayer.FarShadows;
				farShadowsCount++;
			}
		}
	}

	/// <summary>
	/// Unlike UpdateLayers, this takes every MeshFilter with a mesh, so the colours show where each
	/// mesh would land.
	/// </summary>
	private void OnDrawGizmos()
	{
		var light = this.ShadowLight;
		if (!light)
		{
			return;
		}

		var plane = new Plane(light.transform.forward, light.transform.position);
		var projectionOrigin = light.transform.position;
		var projectionRightAxis = light.transform.right;
		var projectionUpAxis = light.transform.up;

		var meshFilters = FindObjectsOfType<MeshFilter>();
		for (var i = 0; i < meshFilters.Length; i++)
		{
			if (!meshFilters[i].sharedMesh)
			{
				continue;
			}

			var area = BoundingBox.GetProjectionArea(
				plane,
				projectionOrigin,
				projectionRightAxis,
				projectionUpAxis,
				meshFilters[i].sharedMesh.bounds,
				meshFilters[i].transform.localToWorldMatrix
			);

			if (area <= NoShadowArea)
			{
				Gizmos.color = ShadowLayerColor.NoShadows;
			}
			else if (area <= DetailedShadowArea)
			{
				Gizmos.color = ShadowLayerColor.DetailedShadows;
			}
			else if (area <= NearShadowArea)
			{
				Gizmos.color = ShadowLayerColor.NearShadows;
			}
            else if (area <= MiddleShadowArea)
            {
                Gizmos.color = ShadowLayerColor.MiddleShadows;
            }
            else
			{
				Gizmos.color = ShadowLayerColor.FarShadows;
			}
						
			Gizmos.DrawMesh(meshFilters[i].sharedMesh, meshFilters[i].transform.position, meshFilters[i].transform.rotation, meshFilters[i].transform.lossyScale);
			// Local bounds are drawn through the object's matrix. Resetting it to identity keeps
			// later gizmos in world space.
			Gizmos.matrix = meshFilters[i].transform.localToWorldMatrix;
			Gizmos.DrawWireCube(meshFilters[i].sharedMesh.bounds.center, meshFilters[i].sharedMesh.bounds.extents * 2);
			Gizmos.matrix = Matrix4x4.identity;
		}		
	}

	private static class ShadowLayer
	{
		/// <summary>
		/// LayerMask.NameToLayer returns -1 for a layer name that does not exist in the project.
		/// Detailed shadows use the Default layer.
		/// </summary>
		internal static readonly int NoShadows = LayerMask.NameToLayer("NoShadow");

		internal static readonly int DetailedShadows = LayerMask.NameToLayer("Default");

		internal static readonly int NearShadows = LayerMask.NameToLayer("NearShadows");

        internal static readonly int MiddleShadows = LayerMask.NameToLayer("MiddleShadows");

        internal static readonly int FarShadows = LayerMask.NameToLayer("FarShadows");
	}

	private static class ShadowLayerColor
	{
		internal static readonly Color NoShadows = Color.black;

		internal static readonly Color DetailedShadows = Color.red;

		internal static readonly Color NearShadows = Color.green;

        internal static readonly Color MiddleShadows = Color.blue;

        internal static readonly Color FarShadows = Color.yellow;
	}

	private static class BoundingBox
	{
		/// <summary>
		/// These are unit cube corners; each is scaled by the bounds extents, so the box is built
		/// around the mesh's local origin.
		/// </summary>
		internal static readonly Vector3[] Vertices = new Vector3[]
		{
			new Vector3(-1, -1, -1),
			new Vector3(-1, -1,  1),
			new Vector3(-1,  1, -1),
			new Vector3(-1,  1,  1),
			new Vector3( 1, -1, -1),
			new Vector3( 1, -1,  1),
			new Vector3( 1,  1, -1),
			new Vector3( 1,  1,  1)
		};

		/// <summary>
		/// Normals[i] goes with Indices[4i..4i+3]. For example, (0,0,1) pairs with corners 1, 3, 7
		/// and 5, which all have z = 1.
		/// </summary>
		internal static readonly Vector3[] Normals = new Vector3[]
		{
			new Vector3( 0,  0,  1),
			new Vector3( 0,  0, -1),
			new Vector3( 1,  0,  0),
			new Vector3(-1,  0,  0),
			new Vector3( 0,  1,  0),
			new Vector3( 0, -1,  0)
		};

		// This relies on the identity that Indices and Normal are corresponding
		internal static readonly int[] Indices = new int[]
		{
			//0-1
 			1, 3, 7, 5,
			0, 2, 6, 4,
			//2-3
			4, 6, 7, 5,
			0, 2, 3, 1,
			//4-5
			2, 3, 7, 6,
			0, 1, 5, 4
		};

		/// <summary>
		/// Returns the projected area of the box's light-facing faces. For a convex box these faces
		/// do not overlap once projected, so the sum equals the silhouette area.
		/// </summary>
		public static float GetProjectionArea(Plane plane, Vector3 pointOnPlane, Vector3 planeTangent, Vector3 planeBitangent, Bounds bboxBounds, Matrix4x4 bboxMatrix)
		{
			var points = new Vector3[8];

			// 1. Transform bounding box verices into world space and project them on the plane
			for (var i = 0; i < 8; ++i)
			{
				points[i].x = Vertices[i].x * bboxBounds.extents.x;
				points[i].y = Vertices[i].y * bboxBounds.extents.y;
				points[i].z = Vertices[i].z * bboxBounds.extents.z;

				points[i] = bboxMatrix.MultiplyPoint(points[i]);

				var pointOnPlaneToVertex = points[i] - pointOnPlane;
				// The signed distance along the normal is divided by its squared length. This
				// moves the corner onto the plane even for a non-unit normal.
				var distance = -Vector3.Dot(plane.normal, pointOnPlaneToVertex) / Vector3.Dot(plane.normal, plane.normal);
				points[i] = points[i] + plane.normal * distance;

				var pointOnPlaneToProjection = points[i] - pointOnPlane;
				// Corners are re-expressed as 2D coordinates along the light's right and up axes.
				// Because those axes are orthonormal, areas are preserved.
				points[i].Set(Vector3.Dot(pointOnPlaneToProjection, planeTangent), Vector3.Dot(pointOnPlaneToProjection, planeBitangent), 0);
			}

			// 2. Calculate area
			var area = 0.0f;
			for (var i = 0; i < 6; ++i)
			{
				var normal = bboxMatrix.MultiplyVector(Normals[i]);

				// The light's forward points into the scene, so a face whose normal points against
				// it faces the light.
				if (Vector3.Dot(normal, plane.normal) < 0)
				{
					// Face is visible
					var faceArea = 0.0f;

					var pre = points[Indices[i * 4]];
					var cur = Vector3.zero;

					for (var j = 1; j < 4; ++j)
					{
						cur = points[Indices[i * 4 + j]];
						// This is the shoelace formula. For the square (0,0), (2,0), (2,2), (0,2),
						// the terms are 0, 4, 4 and 0, which gives 8, and half of that is an area
						// of 4.
						faceArea += pre.x * cur.y -cur.x * pre.y;
						pre = cur;
					}
					
					cur = points[Indices[i * 4]];
					faceArea += pre.x * cur.y -cur.x * pre.y;
					// Abs makes the result independent of the corner winding.
					area += Mathf.Abs(0.5f * faceArea);
				}
			}
			return area;
		}
	}
}
