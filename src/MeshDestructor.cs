/*
 * Destroys an attached mesh together with this component, first clearing the MeshFilter's mesh
 * reference.
 */
using UnityEngine;

public class MeshDestructor : MonoBehaviour
{
    Mesh _mesh;

    public void AttachMesh(Mesh mesh)
    {
        _mesh = mesh;
    }

    void OnDestroy()
    {
        MeshFilter mf = GetComponent<MeshFilter>();
        if (mf != null)
        {
            mf.mesh = null;
        }
        if (_mesh != null)
        {
            Destroy(_mesh);
        }
    }
}
