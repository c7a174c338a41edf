/*
 * Merges a set of mesh filters into one mesh on the given SkinnedMeshRenderer. Each source becomes
 * its own bone, at its own transform with an identity bind pose. A first pass sums vertices and
 * triangle indices to size the arrays. A second pass copies each source's attributes at a running
 * vertex offset, shifts its triangle indices by that offset and gives its vertices full weight on
 * its bone. Each source filter and renderer is destroyed as it is consumed, and its array slot is
 * nulled.
 */
using UnityEngine;

/* Combines mesh filters into a single skinned mesh */
public class MeshCombiner
{
    public static void CombineMeshes(
        SkinnedMeshRenderer smr, 
        MeshFilter[] meshFilters, 
        string name)
    {
        // The triangles array holds three indices per triangle and joins all submeshes, so the
        // result has a single submesh and one material.
        int instanceCount = 0;
        int vertexCount = 0;
        int triangleCount = 0;
        foreach (MeshFilter mf in meshFilters)
        {
            instanceCount++;
            vertexCount += mf.sharedMesh.vertexCount;
            triangleCount += mf.sharedMesh.triangles.Length;
        }

        // The material is the first non-null shared material found in source order.
        Material material = null;
        foreach (MeshFilter mf in meshFilters)
        {
            MeshRenderer meshRenderer = mf.GetComponent<MeshRenderer>();
            material = meshRenderer.sharedMaterial;
            if (material != null) break;
        }

        Mesh combinedMesh = new Mesh();

        Transform[] boneTransforms = new Transform[instanceCount];
        Matrix4x4[] bindPoses = new Matrix4x4[instanceCount];

        Vector3[] vertices = new Vector3[vertexCount];
        Vector3[] normals =  new Vector3[vertexCount];
        Color32[] colors = new Color32[vertexCount];
        Vector2[] uvs = new Vector2[vertexCount];
        Vector4[] tangents = new Vector4[vertexCount];
        BoneWeight[] boneWeights = new BoneWeight[vertexCount];
        int[] triangles = new int[triangleCount];

        // BoneWeight is a struct, so each assignment below stores a copy; only boneIndex0 changes
        // per source.
        BoneWeight bw = new BoneWeight { weight0 = 1 };
        
        int boneCount = 0;
        int vertexOffset = 0;
        int triangleOffset = 0;
        for (int instanceIndex = 0; instanceIndex < meshFilters.Length; instanceIndex++)
        {
            MeshFilter mf = meshFilters[instanceIndex];

            boneTransforms[instanceIndex] = mf.transform;
            // With identity bind poses, each vertex, still in its source's local space, is carried
            // by its source transform, much as the original filter drew it.
            bindPoses[instanceIndex] = Matrix4x4.identity;

            Mesh instanceMesh = mf.sharedMesh;

            int instanceVertexCount = instanceMesh.vertexCount;

            System.Array.Copy(
                instanceMesh.vertices, 
                0, 
                vertices, 
                vertexOffset, 
                instanceVertexCount);
            Vector3[] verticeNormals = instanceMesh.normals;
            // A source without normals, colors, UVs or tangents leaves zeros in its range. Zero
            // colors are fully transparent black.
            if (0 < verticeNormals.Length)
            {
                System.Array.Copy(
                    verticeNormals,
                    0,
                    normals,
                    vertexOffset,
                    instanceVertexCount);
            }

            Color32[] verticeColors = instanceMesh.colors32;
            if (0 < verticeColors.Length)
            {
                System.Array.Copy(
                    verticeColors,
                    0,
                    colors,
                    vertexOffset,
                    instanceVertexCount);
            }

            Vector2[] verticeUvs = instanceMesh.uv;
            if (0 < verticeUvs.Length)
            {
                System.Array.Copy(
                    verticeUvs,
                    0,
                    uvs,
                    vertexOffset,
                    instanceVertexCount);
            }

            Vector4[] verticeTangents = instanceMesh.tangents;
            if (0 < verticeTangents.Length)
            {
                System.Array.Copy(
                    verticeTangents,
                    0,
                    tangents,
                    vertexOffset,
                    instanceVertexCount);
            }

            int[] instanceTriangles = instanceMesh.triangles;

            // Indices are shifted into the combined vertex range. If the first source had 24
            // vertices, index 0 of the second becomes 24.
            for (int tr = 0; tr < instanceTriangles.Length; tr++)
            {
                triangles[triangleOffset++] = instanceTriangles[tr] + vertexOffset;
            }
            
            bw.boneIndex0 = boneCount++;
            // vertexOffset advances here, after the triangle loop has used it, so the order of
            // these two loops matters.
            for (int vert = 0; vert < instanceVertexCount; vert++) 
            {
                boneWeights[vertexOffset++] = bw;
            }
                  
            //Remove the source components on the fly
            meshFilters[instanceIndex] = null;                        
            // Destroyed only after its data was copied. The caller's array shares the nulled
            // slots.
            MeshRenderer meshRenderer = mf.GetComponent<MeshRenderer>();            
            Object.DestroyImmediate(mf);            
            Object.DestroyImmediate(meshRenderer);
        }

        combinedMesh.Clear();
        // The material and bones are set before the mesh data; the renderer reads the data in the
        // assignments that follow.
        smr.material = material;
        smr.sharedMesh = combinedMesh;
        smr.bones = boneTransforms;

        combinedMesh.vertices = vertices;
        combinedMesh.normals = normals;
        combinedMesh.colors32 = colors;
        combinedMesh.uv = uvs;
        combinedMesh.tangents = tangents;
        combinedMesh.boneWeights = boneWeights;
        combinedMesh.bindposes = bindPoses;
        // Triangles are assigned last, because Unity checks indices against the vertex count
        // already set.
        combinedMesh.triangles = triangles;
    }
}
