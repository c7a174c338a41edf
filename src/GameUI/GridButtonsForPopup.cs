/*
 * Button row for popups that lays buttons out with a FlowLayoutGroup, reusing one on the object or
 * adding it in Awake. Its alignment, spacing and padding members write straight through to that
 * layout group.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace GameUI
{
	public class GridButtonsForPopup : BaseButtonsForPopup
	{
		private FlowLayoutGroup _layoutGroup;

		protected override void Awake()
		{
			base.Awake();
			// The setters below depend on this lookup, so they work only after Awake.
			_layoutGroup = GetComponent<FlowLayoutGroup>();
			if (_layoutGroup == null)
			{
				_layoutGroup = gameObject.AddComponent<FlowLayoutGroup>();
			}
		}

		public void SetAlignment(TextAnchor alignment)
		{
			_layoutGroup.childAlignment = alignment;

		}
		
		public float VerticalSpacing
		{
			set { _layoutGroup.VerticalSpacing = value; }
		}

		public float Spacing
		{
			set { _layoutGroup.Spacing = value; }
		}

		public RectOffset Padding
		{
			get { return _layoutGroup.padding; }
			set { _layoutGroup.padding = value; }
		}
	}
}
