/*
 * An empty component, offered in the editor's Add Component menu under Tools.
 */
using UnityEngine;

[AddComponentMenu("Tools/Skinned Mesh Helper")]
public class SkinnedMeshHelper : MonoBehaviour
{
}
