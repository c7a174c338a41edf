using UnityEngine;
using System;

public class SetMeshBounds : MonoBehaviour
{
    void Start()
    {
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.bounds = new Bounds(transform.position, new Vector3(Single.MaxValue, Single.MaxValue, Single.MaxValue));
    }
}

#if UNITY_EDITOR
[UnityEditor.CustomEditor(typeof(SetMeshBounds))]
public class SetMeshBoundsEditor : UnityEditor.Editor
{
    public override void OnInspectorGUI()
    {
        var mesh = (target as SetMeshBounds).GetComponent<MeshFilter>().mesh;
        var bounds = mesh.bounds;
        GUILayout.TextField("center: " + bounds.center);
        GUILayout.TextField("size: " + bounds.size);
    }
}
#endif
