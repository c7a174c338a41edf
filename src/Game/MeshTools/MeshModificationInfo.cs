/*
 * Carries one mesh rebuild to listeners: the mesh, start index and count changes.
 */
using UnityEngine;

namespace Game.MeshTools
{
    public class MeshModificationInfo
    {
        public Mesh mesh;
        public int startIndex;
        public int indexCountDelta;
        public int vertexCountDelta;
        public int boneCountDelta;
    }
}
