/*
 * Combines mesh renderers into large meshes with one submesh per distinct material, baking each
 * source's localToWorld matrix into its vertices. CombineMeshes splits the list into ranges under
 * the 16-bit vertex limit. CombineMeshesList merges one range by calling MergeMeshInto for each
 * renderer with a mesh. It then logs sources missing a channel that others supplied and destroys
 * the range's MeshFilters and MeshRenderers with DestroyImmediate. Each result bundles the mesh,
 * its materials in submesh order and the most common layer of the input list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MeshesMerger : MonoBehaviour
{
    /// <summary>
    /// Meshes with more triangles than this are logged as errors but are still merged.
    /// </summary>
    private const int MaxTrianglesCount = 500;
    [SerializeField]
    private int _gridSize = 8;

    public List<Transform> transformsToMerge;

    public LayerMask layersToMerge;

    public struct MeshAndMats
    {
        public Mesh mesh;
        public Material[] materials;
        public int dominantLayer;
    }

    /// <summary>
    /// Splits the list into groups that stay within 65535 vertices, the 16-bit index limit.
    /// fromIndex and toIndex are list positions, as CombineMeshesList uses them, so renderers
    /// without a mesh fall inside the ranges.
    /// </summary>
    public static List<MeshAndMats> CombineMeshes(List<MeshRenderer> meshRenderers)
    {
        List<MeshAndMats> toReturn = new List<MeshAndMats>();

        int vertexCount = 0;
        int fromIndex = 0;
        int toIndex = 0;
        foreach (MeshRenderer meshRenderer in meshRenderers)
        {
            MeshFilter meshFilter = meshRenderer.gameObject.GetComponent<MeshFilter>();

            if (meshFilter != null && meshFilter.sharedMesh != null)
            {
                if (meshFilter.sharedMesh.triangles.Length / 3 > MaxTrianglesCount)
                {
                    Debug.LogError("Attempt to batch big mesh: " + meshRenderer.transform.name);
                }

                // The check runs before the current mesh is counted, so that mesh opens the next
                // range. With counts of 40000 then 30000, the total of 70000 flushes range [0,1),
                // and the second mesh starts a new range at 30000.
                if ((vertexCount + meshFilter.sharedMesh.vertexCount) > 65535)
                {
                    toReturn.Add(CombineMeshesList(meshRenderers, fromIndex, toIndex));

                    vertexCount = 0;
                    fromIndex = toIndex;
                }

                vertexCount += meshFilter.sharedMesh.vertexCount;
            }

            toIndex++;
        }

        // Flushes the last range; an empty input list returns an empty list.
        if (fromIndex != toIndex)
            toReturn.Add(CombineMeshesList(meshRenderers, fromIndex, toIndex));

        return toReturn;
    }

    /// <summary>
    /// Counts renderers per layer and returns the layer with the most, or -1 for an empty list.
    /// </summary>
    public static int GetDominantLayer(List<MeshRenderer> meshRenderers)
    {
        Dictionary<int, int> layerStats = new Dictionary<int, int>();
        for (int j = 0; j < meshRenderers.Count; j++)
        {
            if (layerStats.ContainsKey(meshRenderers[j].gameObject.layer))
                layerStats[meshRenderers[j].gameObject.layer] = layerStats[meshRenderers[j].gameObject.layer] + 1;
            else
                layerStats.Add(meshRenderers[j].gameObject.layer, 1);
        }

        // Holds the leading layer key, whose count is looked up in layerStats.
        int? maxLayerCount = null;
        foreach (KeyValuePair<int, int> keyValuePair in layerStats)
        {
            // The strict less-than keeps the earlier-enumerated layer on a tie.
            if (!maxLayerCount.HasValue
                || (maxLayerCount.HasValue &&
                    layerStats[maxLayerCount.Value] < keyValuePair.Value))
            {
                maxLayerCount = keyValuePair.Key;
            }
        }

        return maxLayerCount.HasValue ? maxLayerCount.Value : -1;
    }

    /// <summary>
    /// startPos is inclusive and endPos exclusive. The range's renderers are destroyed, so a range
    /// can be combined only once.
    /// </summary>
    public static MeshAndMats CombineMeshesList(List<MeshRenderer> meshRenderers, int startPos, int endPos)
    {
        Mesh mesh = new Mesh();

        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<Vector4> tangents = new List<Vector4>();
        List<Color> colors = new List<Color>();
        List<Vector2> uv1s = new List<Vector2>();
        List<Vector2> uv2s = new List<Vector2>();
        // Triangles are grouped by material, so sources sharing a material end up in one submesh.
        Dictionary<Material, List<int>> subMeshes = new Dictionary<Material, List<int>>();
        // Taken over the whole list rather than the range, so every group from one CombineMeshes
        // call gets the same layer.
        int dominantLayer = GetDominantLayer(meshRenderers);
        for (int j = startPos; j < endPos; j++)
        {
            MeshRenderer meshRenderer = meshRenderers[j];

            MeshFilter meshFilter = meshRenderer.gameObject.GetComponent<MeshFilter>();
            if (meshFilter != null && meshFilter.sharedMesh != null)
            {
                MergeMeshInto(meshFilter.sharedMesh, meshRenderer.sharedMaterials, meshFilter.transform.localToWorldMatrix,
                    vertices, normals, tangents, colors, uv1s, uv2s, subMeshes);
            }
        }

        mesh.vertices = vertices.ToArray();

        // A channel is set only when at least one source supplied it.
        if (normals.Count > 0)
        {
            // A channel shorter than the vertex list means some sources lacked it. Those sources
            // in the range are logged by name, and the shorter array is still assigned.
            if (normals.Count != vertices.Count)
            {
                List<MeshRenderer> meshesWithoutNormals = meshRenderers.GetRange(startPos, endPos - startPos).FindAll(mr =>
                    (mr.GetComponent<MeshFilter>() != null && mr.GetComponent<MeshFilter>().sharedMesh != null &&
                     mr.GetComponent<MeshFilter>().sharedMesh.normals.Length == 0));
                foreach (MeshRenderer meshRenderer in meshesWithoutNormals)
                {
                    Debug.LogError("Mesh cant merge because of no normals:" + meshRenderer.name);
                }
            }

            mesh.normals = normals.ToArray();
        }

        // Same check as for normals, applied to tangents.
        if (tangents.Count > 0)
        {
            if (tangents.Count != vertices.Count)
            {
                List<MeshRenderer> meshesWithoutTangents = meshRenderers.GetRange(startPos, endPos - startPos).FindAll(mr =>
                    (mr.GetComponent<MeshFilter>() != null && mr.GetComponent<MeshFilter>().sharedMesh != null &&
                     mr.GetComponent<MeshFilter>().sharedMesh.tangents.Length == 0));
                foreach (MeshRenderer meshRenderer in meshesWithoutTangents)
                {
                    Debug.LogError("Mesh cant merge because of no tangents:" + meshRenderer.name);
                }
            }

            mesh.tangents = tangents.ToArray();
        }

        // Same check for the first UV set; uv2 follows below.
        if (uv1s.Count > 0)
        {
            if (uv1s.Count != vertices.Count)
            {
                List<MeshRenderer> meshesWithoutUvs = meshRenderers.GetRange(startPos, endPos - startPos).FindAll(mr =>
                    (mr.GetComponent<MeshFilter>() != null && mr.GetComponent<MeshFilter>().sharedMesh != null &&
                     mr.GetComponent<MeshFilter>().sharedMesh.uv.Length == 0));
                foreach (MeshRenderer meshRenderer in meshesWithoutUvs)
                {
                    Debug.LogError("Mesh cant merge because of no uv:" + meshRenderer.name);
                }
            }

            mesh.uv = uv1s.ToArray();
        }

        if (uv2s.Count > 0)
        {
            if (uv2s.Count != vertices.Count)
            {
                List<MeshRenderer> meshesWithoutUvs = meshRenderers.GetRange(startPos, endPos - startPos).FindAll(mr =>
                    (mr.GetComponent<MeshFilter>() != null && mr.GetComponent<MeshFilter>().sharedMesh != null &&
                     mr.GetComponent<MeshFilter>().sharedMesh.uv2.Length == 0));
                foreach (MeshRenderer meshRenderer in meshesWithoutUvs)
                {
                    Debug.LogError("Mesh cant merge because of no uv2:" + meshRenderer.name);
                }
            }

            mesh.uv2 = uv2s.ToArray();
        }

        // The sources are destroyed only once the channel checks above have named them.
        for (int j = startPos; j < endPos; j++)
        {
            MeshFilter meshFilter = meshRenderers[j].gameObject.GetComponent<MeshFilter>();
            if (meshFilter != null && meshFilter.sharedMesh != null)
                UnityEngine.Object.DestroyImmediate(meshFilter);

            // Every renderer in the range is destroyed, even one whose filter had no mesh and
            // added nothing.
            UnityEngine.Object.DestroyImmediate(meshRenderers[j]);
        }

        // Colors get no length check against the vertices.
        if (colors.Count > 0)
            mesh.colors = colors.ToArray();

        mesh.subMeshCount = subMeshes.Keys.Count;

        Material[] materials = new Material[subMeshes.Keys.Count];
        int index = 0;
        foreach (Material subMaterial in subMeshes.Keys)
        {
            materials[index] = subMaterial;
            // The post-increment keeps material slot i paired with submesh i.
            mesh.SetTriangles(subMeshes[subMaterial].ToArray(), index++);
        }

        return new MeshAndMats { mesh = mesh, materials = materials, dominantLayer = dominantLayer};
    }

	/// <summary>
	/// Appends one non-null mesh to the shared channel lists and the material-keyed index lists.
	/// Vertices are always appended, while other channels are appended only when the source has
	/// them.
	/// </summary>
	public static void MergeMeshInto(
		Mesh meshToMerge, Material[] ms, Matrix4x4 transformMatrix,
		List<Vector3> vertices, List<Vector3> normals, List<Vector4> tangents, List<Color> colors,
		List<Vector2> uv1s, List<Vector2> uv2s, Dictionary<Material, List<int>> subMeshes)
	{
		if (meshToMerge == null)
		{
			return;
		}

		// Indices are shifted by the vertices already present: with 120 there, source index 0
		// becomes 120.
		var vertexOffset = vertices.Count;

		Vector3[] toMergeVertices = meshToMerge.vertices;
		for (int i = 0; i < toMergeVertices.Length; i++)
		{
			// MultiplyPoint3x4 applies rotation, scale and translation into world space.
			toMergeVertices[i] = transformMatrix.MultiplyPoint3x4(toMergeVertices[i]);
		}
		vertices.AddRange(toMergeVertices);

		// Built from the matrix's forward and up columns, so normals and tangents get only the
		// rotation, without scale.
		Quaternion rotation = Quaternion.LookRotation(transformMatrix.GetColumn(2), transformMatrix.GetColumn(1));

		Vector3[] toMergeNormals = meshToMerge.normals;
		if (toMergeNormals != null && toMergeNormals.Length > 0)
		{
			for (int i = 0; i < toMergeNormals.Length; i++)
			{
				toMergeNormals[i] = rotation * toMergeNormals[i];
			}
			normals.AddRange(toMergeNormals);
		}

		Vector4[] toMergeTangents = meshToMerge.tangents;
		if (toMergeTangents != null && toMergeTangents.Length > 0)
		{
			for (int i = 0; i < toMergeTangents.Length; i++)
			{
				Vector3 rotated = rotation * (Vector3) toMergeTangents[i];
				// Keeps w, the tangent's handedness sign.
				toMergeTangents[i] = new Vector4(rotated.x, rotated.y, rotated.z, toMergeTangents[i].w);
			}
			tangents.AddRange(toMergeTangents);
		}

		Vector2[] toMergeUv1 = meshToMerge.uv;
		if (toMergeUv1 != null && toMergeUv1.Length > 0)
		{
			uv1s.AddRange(toMergeUv1);
		}

		Vector2[] toMergeUv2 = meshToMerge.uv2;
		if (toMergeUv2 != null && toMergeUv2.Length > 0)
		{
			uv2s.AddRange(toMergeUv2);
		}

		Color[] toMergeColors = meshToMerge.colors;
		if (toMergeColors != null && toMergeColors.Length > 0)
		{
			colors.AddRange(toMergeColors);
		}

		// Material i pairs with submesh i. Slots beyond the submesh count, empty submeshes and
		// null materials add no triangles, though their vertices stay in the lists.
		for (var i = 0; i < ms.Length; i++)
		{
			if (i < meshToMerge.subMeshCount)
			{
				var triangles = meshToMerge.GetTriangles(i);
				if (triangles.Length > 0)
				{
					if (ms[i] != null)
					{
						if (!subMeshes.ContainsKey(ms[i]))
							subMeshes.Add(ms[i], new List<int>());

						var subMeshTriangles = subMeshes[ms[i]];
						for (int j = 0; j < triangles.Length; j++)
						{
							// GetTriangles returns a new array, so offsetting it in place leaves
							// the source mesh unchanged.
							triangles[j] += vertexOffset;
						}
						subMeshTriangles.AddRange(triangles);
					}
				}
			}
		}
	}
}
