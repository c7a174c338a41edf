// Stand-in for the Unity engine (UnityEngine): Canvas, CanvasGroup, ICanvasRaycastFilter,
// RectOffset and RectTransformUtility. Canvases hold their settings and draw nothing.
using System;

namespace UnityEngine
{
	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
		public float scaleFactor { get; set; } = 1f;
		public bool pixelPerfect { get; set; }

		/// <summary>
		/// True when no canvas above this one in the hierarchy.
		/// </summary>
		public bool isRootCanvas
		{
			get
			{
				var parent = transform.parent;
				return parent == null || parent.GetComponentInParent<Canvas>() == null;
			}
		}

		/// <summary>
		/// Nothing is laid out or drawn, so there is nothing to bring up to date.
		/// </summary>
		public static void ForceUpdateCanvases()
		{ }
	}

	public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
	{
		private float m_Alpha = 1f;

		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = Mathf.Clamp01(value); }
		}

		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;

		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
		{
			return blocksRaycasts;
		}
	}

	[Serializable]
	public class RectOffset
	{
		[SerializeField] private int m_Left;
		[SerializeField] private int m_Right;
		[SerializeField] private int m_Top;
		[SerializeField] private int m_Bottom;

		public RectOffset()
		{ }

		public RectOffset(int left, int right, int top, int bottom)
		{
			m_Left = left;
			m_Right = right;
			m_Top = top;
			m_Bottom = bottom;
		}

		public int left { get { return m_Left; } set { m_Left = value; } }
		public int right { get { return m_Right; } set { m_Right = value; } }
		public int top { get { return m_Top; } set { m_Top = value; } }
		public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }
		public int horizontal { get { return m_Left + m_Right; } }
		public int vertical { get { return m_Top + m_Bottom; } }

		public override string ToString()
		{
			return string.Format("RectOffset (l:{0} r:{1} t:{2} b:{3})", m_Left, m_Right, m_Top, m_Bottom);
		}
	}

	public static class RectTransformUtility
	{
		/// <summary>
		/// With no camera (an overlay canvas) world and screen coordinates are the same.
		/// </summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
				return new Vector2(worldPoint.x, worldPoint.y);
			Vector3 screen = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(screen.x, screen.y);
		}

		/// <summary>
		/// Casts a ray from the screen point (straight into the screen when there is no camera)
		/// onto the plane of the rect; false when the ray runs parallel to it.
		/// </summary>
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector2.zero;
			Ray ray = cam != null
				? cam.ScreenPointToRay(screenPoint)
				: new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
			var plane = new Plane(rect.rotation * Vector3.back, rect.position);
			float distance;
			if (!plane.Raycast(ray, out distance))
				return false;
			worldPoint = ray.GetPoint(distance);
			return true;
		}
	}
}
