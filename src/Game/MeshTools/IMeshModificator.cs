/*
 * Told when a mesh at a LOD level is replaced, with index, vertex and bone offsets into the new
 * mesh; raises modification events.
 */
using System;
using UnityEngine;

namespace Game.MeshTools
{
	public interface IMeshModificator
	{
		void MeshReplaced(int lod, Mesh oldMesh, Mesh newMesh, int indexOffsetInNewMesh, int vertexOffsetInNewMesh, int boneOffsetInNewMesh);
		event Action<MeshModificationInfo> MeshModifiedEvent;
	}
}
