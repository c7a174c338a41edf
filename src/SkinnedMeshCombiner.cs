/*
 * Builds one skinned mesh on root from every SkinnedMeshRenderer under root and every MeshFilter
 * under root's parent, or under root when it has no parent. Skinned parts keep their bones, with
 * indices shifted past the bones already collected. Each filter becomes a single bone at its own
 * transform, with full weight. After CombineMeshes, vertex colors are copied back per source by
 * vertex count, and the bones, weights and bind poses are assigned in the same source order.
 */
using UnityEngine;
using System.Collections.Generic;

/* Combines skinned mesh children into a single mesh */
public class SkinnedMeshCombiner : MonoBehaviour
{
    /* Take all bones and work out the new boneWeights and bindPoses for the combined mesh */
    public static Mesh CombineSkin(GameObject root, Material newMaterial)
    {
        SkinnedMeshRenderer[] skinnedMeshRenderers = root.GetComponentsInChildren<SkinnedMeshRenderer>();

        List<Transform> transforms = new List<Transform>();
        List<BoneWeight> boneWeights = new List<BoneWeight>();
        List<CombineInstance> combine = new List<CombineInstance>();

        // meshIndexArr is sized by submesh count but filled per source with vertex counts, in
        // combine order. Any slots left over stay 0.
        int totalSubmeshCount = 0;

        foreach (SkinnedMeshRenderer smr in skinnedMeshRenderers)
            totalSubmeshCount += smr.sharedMesh.subMeshCount;
        int[] meshIndexArr = new int[totalSubmeshCount];

        int j = 0;

        for (int i = 0; i < skinnedMeshRenderers.Length; i++)
        {
            SkinnedMeshRenderer smr = skinnedMeshRenderers[i];
            BoneWeight[] meshBoneweight = smr.sharedMesh.boneWeights;

            foreach (BoneWeight bw in meshBoneweight)
            {
                BoneWeight _bw = bw;
                // All four indices are shifted, even those with zero weight. If the first renderer
                // had 20 bones, index 3 of the second becomes 23.
                _bw.boneIndex0 += j;
                _bw.boneIndex1 += j;
                _bw.boneIndex2 += j;
                _bw.boneIndex3 += j;

                boneWeights.Add(_bw);
            }

            j += smr.bones.Length;

            Transform[] bones = smr.bones;
            foreach (Transform bone in bones)
            {
                transforms.Add(bone);
            }

            CombineInstance ci = new CombineInstance();
            ci.mesh = smr.sharedMesh;
            meshIndexArr[i] = ci.mesh.vertexCount;
            ci.transform = smr.transform.localToWorldMatrix;
            combine.Add(ci);
            // Destroy is deferred to the end of the frame, unlike the DestroyImmediate calls used
            // on the filters below.
            Destroy(smr.gameObject);
        }

        int subSkinMeshIndexs = skinnedMeshRenderers.Length;

        // Searching from the parent also picks up filters on root's siblings, not only under root.
        var parent = (root.transform.parent != null? root.transform.parent.gameObject : root);
        MeshFilter[] meshRenderers = parent.GetComponentsInChildren<MeshFilter>();
        foreach (MeshFilter mf in meshRenderers)
        {
            totalSubmeshCount += mf.sharedMesh.subMeshCount;
        }

        // Resize keeps the skinned vertex counts already stored; filter counts follow from index
        // subSkinMeshIndexs.
        System.Array.Resize(ref meshIndexArr, totalSubmeshCount);


        for (int i = 0; i < meshRenderers.Length; i++)
        {
            MeshFilter mf = meshRenderers[i];
            // Every filter vertex gets full weight on the bone about to be added at index j.
            for (int vertexIndex = 0; vertexIndex < mf.sharedMesh.vertexCount; vertexIndex++)
            {
                BoneWeight _bw = new BoneWeight();
                _bw.boneIndex0 = j;
                _bw.weight0 = 1.0f;
                boneWeights.Add(_bw);
            }

            transforms.Add(mf.transform);
            j += 1;

            CombineInstance ci = new CombineInstance();
            ci.mesh = mf.sharedMesh;
            meshIndexArr[subSkinMeshIndexs + i] = ci.mesh.vertexCount;
            ci.transform = mf.transform.localToWorldMatrix;
            combine.Add(ci);
            MeshRenderer meshRenderer = mf.gameObject.GetComponent<MeshRenderer>();
            DestroyImmediate(mf);            
            DestroyImmediate(meshRenderer);
        }

        /* Work out bind poses from the rest position */
        List<Matrix4x4> bindPoses = new List<Matrix4x4>();
        // Runs after both loops, so there is one bind pose per collected bone, skinned and filter
        // alike.
        for (int i = 0; i < transforms.Count; i++)
        {
            bindPoses.Add(transforms[i].worldToLocalMatrix * root.transform.worldToLocalMatrix);
        }

        SkinnedMeshRenderer r = root.gameObject.AddComponent<SkinnedMeshRenderer>();
        // If AddComponent returns null, the renderer already on root is reused.
        if (r == null)
        {
            r = root.gameObject.GetComponent<SkinnedMeshRenderer>();
        }
        r.sharedMesh = new Mesh();
       
        // The combined vertices follow combine order, each source transformed to world space. The
        // color loop and the weight list depend on that order.
        r.sharedMesh.CombineMeshes(combine.ToArray(), true, true); // use merge submeshes!
        r.sharedMaterial = newMaterial;

        Color[] vertColors = new Color[r.sharedMesh.vertexCount];

        int subMeshIndex = 0;
        int summOffset = 0;
        // Walks the sources by vertex count. With counts 20 and 8, vertex 20 moves to source 1 at
        // local index 0.
        for (int vertIdx = 0; vertIdx < r.sharedMesh.vertexCount; vertIdx++)
        {
            if (vertIdx >= summOffset + meshIndexArr[subMeshIndex])
            {
                summOffset += meshIndexArr[subMeshIndex];
                subMeshIndex++;
            }

            var realVertexIdx = vertIdx - summOffset;

            Color[] subMeshColors = combine[subMeshIndex].mesh.colors;
            // A source without colors, or a vertex past its color array, is painted black.
            if (subMeshColors != null && realVertexIdx < subMeshColors.Length)
            {
                vertColors[vertIdx] = subMeshColors[vertIdx - summOffset];
            }
            else
            {
                vertColors[vertIdx] = Color.black;
            }
        }

        r.sharedMesh.colors = vertColors;


        r.bones = transforms.ToArray();
        // The weights were added in the same source order as combine, so the nth weight belongs to
        // the nth combined vertex.
        r.sharedMesh.boneWeights = boneWeights.ToArray();
        r.sharedMesh.bindposes = bindPoses.ToArray();
        // Bounds are recomputed from the new vertex data, because the mesh was built from scratch.
        r.sharedMesh.RecalculateBounds();

        return r.sharedMesh;
    }
}
