// Stand-in for the Unity engine (UnityEngine.UI): CanvasScaler. In constant pixel size mode its
// scale factor becomes the canvas's; the other modes only hold their settings.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize,
			ScaleWithScreenSize,
			ConstantPhysicalSize
		}

		public enum ScreenMatchMode
		{
			MatchWidthOrHeight = 0,
			Expand = 1,
			Shrink = 2
		}

		[SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
		[SerializeField] protected float m_ReferencePixelsPerUnit = 100;
		[SerializeField] protected float m_ScaleFactor = 1;
		[SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800, 600);
		[SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
		[Range(0, 1)] [SerializeField] protected float m_MatchWidthOrHeight;

		protected CanvasScaler()
		{ }

		public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
		public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }
		public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
		public ScreenMatchMode screenMatchMode { get { return m_ScreenMatchMode; } set { m_ScreenMatchMode = value; } }
		public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }

		/// <summary>
		/// At least 0.01.
		/// </summary>
		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set
			{
				m_ScaleFactor = Mathf.Max(0.01f, value);
				Handle();
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Handle();
		}

		private void Handle()
		{
			if (m_UiScaleMode != ScaleMode.ConstantPixelSize)
				return;
			var canvas = GetComponent<Canvas>();
			if (canvas != null && canvas.isRootCanvas)
				canvas.scaleFactor = m_ScaleFactor;
		}
	}
}
