// Stand-in for the Unity engine (UnityEngine.UI): CanvasScaler, whose scale factor becomes the
// scale factor of the canvas on its object (the engine's constant pixel size mode).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	public class CanvasScaler : UIBehaviour
	{
		[SerializeField] protected float m_ScaleFactor = 1;

		protected CanvasScaler()
		{ }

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
			var canvas = GetComponent<Canvas>();
			if (canvas != null && canvas.isRootCanvas)
				canvas.scaleFactor = m_ScaleFactor;
		}
	}
}
