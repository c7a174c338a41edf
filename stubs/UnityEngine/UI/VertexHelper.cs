// Stand-in for the Unity engine (UnityEngine.UI): VertexHelper, the vertex list a graphic builds
// and mesh effects change, and the mesh effect interfaces. Nothing is drawn from it.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public interface IMeshModifier
	{
		void ModifyMesh(VertexHelper verts);
	}

	public class VertexHelper : IDisposable
	{
		private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
		private readonly List<int> m_Indices = new List<int>();

		public int currentVertCount
		{
			get { return m_Vertices.Count; }
		}

		public void Clear()
		{
			m_Vertices.Clear();
			m_Indices.Clear();
		}

		/// <summary>
		/// One vertex per triangle corner, in index order.
		/// </summary>
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int index in m_Indices)
				stream.Add(m_Vertices[index]);
		}

		/// <summary>
		/// Replaces the contents with a stream of triangles, three vertices each.
		/// </summary>
		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			if (verts == null)
				return;
			Clear();
			m_Vertices.AddRange(verts);
			for (int i = 0; i < verts.Count; i++)
				m_Indices.Add(i);
		}

		public void Dispose()
		{
			Clear();
		}
	}
}
