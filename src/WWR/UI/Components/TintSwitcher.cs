/*
 * Sets the required Image's colour by looking up a named tint among the inspector entries,
 * returning Color.clear with the image unchanged when nothing matches.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WWR.UI.Components
{
	[RequireComponent(typeof (Image))]
	public class TintSwitcher : MonoBehaviour
	{
		[SerializeField]
		private TintEnetry[] _tints;

		[SerializeField, HideInInspector]
		private string _selected;
		
		private Image _image;

		private void Awake()
		{
			_image = GetComponent<Image>();
		}

		public Color SetTint(string tintName, string defaultItem = null)
		{
			if (_image == null)
			{
				Awake();
			}

			foreach (var tintEnetry in _tints)
			{
				if (tintEnetry.Id == tintName)
				{
					_image.color = tintEnetry.Color;
					return tintEnetry.Color;
				}
			}
			
			if (!string.IsNullOrEmpty(defaultItem))
			{
				// _selected is passed as the next fallback only when it differs from defaultItem,
				// so there are at most two retries.
				return SetTint(defaultItem, defaultItem != _selected ? _selected : null);
			}

			return Color.clear;

		}

	}

	[System.Serializable]
	public class TintEnetry
	{
		public string Id;
		public Color Color;
	}
}
