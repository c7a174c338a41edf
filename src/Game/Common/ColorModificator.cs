/*
 * Sorts a serialized component list by kind and recolors the components together. Start reorders
 * _components in place into consecutive runs of MeshFilter, Graphic, TextMesh, IColorDependent and
 * LineRenderer, and the End fields mark where each run stops; later entries of other kinds are
 * ignored. SetColor assigns one color to every run, while ModColor applies c * mult + add per
 * channel to the first four runs. Both depend on Start having run, since every End field is zero
 * until then.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Common
{
	public class ColorModificator : MonoBehaviour
	{
		[SerializeField]
		private Component[] _components;

		/// <summary>
		/// Exclusive end indexes; each run begins where the previous one ends, so the values never
		/// decrease.
		/// </summary>
		private int _meshFiltersEnd;
		private int _graphicsEnd;
		private int _textMeshesEnd;
		private int _colorDependentEnd;
		private int _lineRenderersEnd;

		protected virtual void Start()
		{
			var count = _components.Length;
			// Partition step: advance while items match, and at the first miss scan the rest and
			// swap each match into the next slot. For example, [Graphic, Mesh, Text, Mesh] becomes
			// [Mesh, Mesh, Text, Graphic] with _meshFiltersEnd 2. A component matching several
			// kinds lands in the earliest run.
			while (_meshFiltersEnd != count)
				if (_components[_meshFiltersEnd] is MeshFilter) ++_meshFiltersEnd;
				else
				{
					for (var i = _meshFiltersEnd + 1; i != count; ++i)
					{
						var comp = _components[i];
						if (comp is MeshFilter)
						{
							_components[i] = _components[_meshFiltersEnd];
							_components[_meshFiltersEnd++] = comp;
						}
					}
					break;
				}

			_graphicsEnd = _meshFiltersEnd;
			while (_graphicsEnd != count)
				if (_components[_graphicsEnd] is Graphic) ++_graphicsEnd;
				else
				{
					for (var i = _graphicsEnd + 1; i != count; ++i)
					{
						var comp = _components[i];
						if (comp is Graphic)
						{
							_components[i] = _components[_graphicsEnd];
							_components[_graphicsEnd++] = comp;
						}
					}
					break;
				}

			_textMeshesEnd = _graphicsEnd;
			while (_textMeshesEnd != count)
				if (_components[_textMeshesEnd] is TextMesh) ++_textMeshesEnd;
				else
				{
					for (var i = _textMeshesEnd + 1; i != count; ++i)
					{
						var comp = _components[i];
						if (comp is TextMesh)
						{
							_components[i] = _components[_textMeshesEnd];
							_components[_textMeshesEnd++] = comp;
						}
					}
					break;
				}

			_colorDependentEnd = _textMeshesEnd;
			while (_colorDependentEnd != count)
				if (_components[_colorDependentEnd] is IColorDependent) ++_colorDependentEnd;
				else
				{
					for (var i = _colorDependentEnd + 1; i != count; ++i)
					{
						var comp = _components[i];
						if (comp is IColorDependent)
						{
							_components[i] = _components[_colorDependentEnd];
							_components[_colorDependentEnd++] = comp;
						}
					}
					break;
				}

			_lineRenderersEnd = _colorDependentEnd;
			while (_lineRenderersEnd != count)
				if (_components[_lineRenderersEnd] is LineRenderer) ++_lineRenderersEnd;
				else
				{
					for (var i = _lineRenderersEnd + 1; i != count; ++i)
					{
						var comp = _components[i];
						if (comp is LineRenderer)
						{
							_components[i] = _components[_lineRenderersEnd];
							_components[_lineRenderersEnd++] = comp;
						}
					}
					break;
				}
		}

		public void SetColor(Color32 color)
		{
			var i = 0;
			for (; i != _meshFiltersEnd; ++i)
			{
				var mesh = (_components[i] as MeshFilter).mesh;
				// A fresh array sized to the vertex count, so a mesh that has no colors still gets
				// one color per vertex.
				var colors = new Color32[mesh.vertexCount];
				for (int j = 0, count = colors.Length; j != count; ++j)
					colors[j] = color;
				mesh.colors32 = colors;
			}
			for (; i != _graphicsEnd; ++i)
				(_components[i] as Graphic).color = color;
			for (; i != _textMeshesEnd; ++i)
				(_components[i] as TextMesh).color = color;
			for (; i != _colorDependentEnd; ++i)
				(_components[i] as IColorDependent).color = color;
			for (; i != _lineRenderersEnd; ++i)
				(_components[i] as LineRenderer).SetColors(color, color);
		}

		public void ModColor(Color colorMult, Color colorAdd)
		{
			var i = 0;
			for (; i != _meshFiltersEnd; ++i)
			{
				var mesh = (_components[i] as MeshFilter).mesh;
				var colors = mesh.colors;
				var count = colors.Length;
				if (0 < count)
				{
					var j = 0;
					do
					{
						colors[j] = colors[j] * colorMult + colorAdd;
						j = j + 1;
					} while (j != count);
				}
				else
				{
					// A mesh without vertex colors is treated as white, so each vertex gets 1 *
					// mult + add.
					count = mesh.vertexCount;
					colors = new Color[count];
					for (var j = 0; j != count; ++j)
						colors[j] = colorMult + colorAdd;
				}
				mesh.colors = colors;
			}
			for (; i != _graphicsEnd; ++i)
			{
				var graph = _components[i] as Graphic;
				graph.color = graph.color * colorMult + colorAdd;
			}
			for (; i != _textMeshesEnd; ++i)
			{
				var text = _components[i] as TextMesh;
				text.color = text.color * colorMult + colorAdd;
			}
			for (; i != _colorDependentEnd; ++i)
			{
				var cd = _components[i] as IColorDependent;
				// Reads the current color through IHasColor and writes it back through
				// IColorDependent; entries without IHasColor are skipped.
				var hc = cd as IHasColor;
				if (hc != null)
					cd.color = (Color32)((Color)hc.color * colorMult + colorAdd);
			}
		}
	}
}
