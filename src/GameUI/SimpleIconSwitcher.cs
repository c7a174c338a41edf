/*
 * Sets the sibling Image's sprite from a keyed sprite collection. The Image is fetched on the
 * first SetImage call, and the collection's GetSpriteOrDefault resolves the key.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	[RequireComponent(typeof(UnityEngine.UI.Image))]
	public class SimpleIconSwitcher : MonoBehaviour
	{
		[SerializeField]
		private SimpleIconCollection _collection;
		private string _key;
		private UnityEngine.UI.Image _img;
		
		public void SetImage(string key)
		{
			if (_img == null)
			{
				_img = GetComponent<UnityEngine.UI.Image>();
			}

			_key = key;
			SwitchImage();
		}

		private void SwitchImage()
		{
			if (_img == null)
				return;

			_img.sprite = _collection.GetSpriteOrDefault(_key);
		}
	}
}
