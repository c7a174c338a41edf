using System;
using UnityEngine;

namespace Game.MeshTools
{
	/// <summary>
	/// One level of detail of a combined mesh: the skinned renderer that draws it and the mesh it
	/// started from (the renderer's own mesh when none is given).
	/// </summary>
	[Serializable]
	public class CombinedMeshLOD
	{
		public int lodIndex;
		public Mesh baseMesh;
		public SkinnedMeshRenderer renderer;

		public CombinedMeshLOD(int lodIndex, Mesh baseMesh, SkinnedMeshRenderer renderer)
		{
			this.lodIndex = lodIndex;
			this.baseMesh = baseMesh;
			this.renderer = renderer;
		}
	}
}
