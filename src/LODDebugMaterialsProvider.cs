/*
 * Gives a debug material per LOD; out-of-range indices are clamped, so 7 with three materials
 * gives the last one.
 */
using UnityEngine;

public class LODDebugMaterialsProvider : MonoBehaviour
{
    [SerializeField]
    private Material[] _lodMaterials;

    public Material GetMaterial(int lod)
    {
        lod = Mathf.Clamp(lod, 0, _lodMaterials.Length - 1);
        return _lodMaterials[lod];
    }
}
