/*
 * Sets the Image's sprite by looking up an id in a serialized list of id-to-sprite pairs. It tries
 * one fallback id and hides the image when nothing matches.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Gacha.Lottery.Widgets
{
	[RequireComponent(typeof(Image))]
	public class IconMap : MonoBehaviour
	{
		[SerializeField]
		ChangeIconById.IconById[] _storage;

		private Image _image;

		/// <summary>
		/// Fetches the Image on first use and keeps it for later calls.
		/// </summary>
		private void FindImage()
		{
			if(_image == null)
			{
				_image = GetComponent<Image>();
			}
		}

		public void SetIcon(string id, string defaultIcon = null)
		{
			FindImage();
			Sprite sprite = GetSpriteById(id);
			if(sprite != null)
			{
				_image.sprite = sprite;
				// Clears overrideSprite, because while it is set the Image shows it instead of the
				// sprite just assigned.
				_image.overrideSprite = null;
			}
			else if(!string.IsNullOrEmpty(defaultIcon))
			{
				// Only one fallback is tried: the recursive call passes no default, so if the
				// default id is also missing the image is hidden.
				SetIcon(defaultIcon);
				return;
			}

			_image.enabled = sprite != null;
		}

		private Sprite GetSpriteById(string id)
		{
			
			// Linear scan. When ids repeat, the first matching entry wins.
			foreach(ChangeIconById.IconById icon in _storage)
			{
				if(icon.id == id)
				{
					return icon.icon;
				}
			}
			return null;
		}
	}
}
