/*
 * Applies one serialized multiply-add color change to the sorted components at start, then removes
 * itself, so it runs once.
 */
using UnityEngine;

namespace Game.Common
{
	public class StartupColorModificator : ColorModificator
	{
		public Color32 color;
		public bool isMultiplier;

		[SerializeField]
		private Vector4 _colorMultiplier;
		[SerializeField]
		private Vector4 _colorAddition;

		protected override void Start()
		{
			base.Start();
			ModColor(_colorMultiplier, _colorAddition);
			Destroy(this);
		}
	}
}
