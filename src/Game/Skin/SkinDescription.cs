/*
 * Inspector-filled skin data exposed through ISkin; iconPath prefixes the stored name, so "red"
 * becomes "UI/Icons/Skins/red".
 */
using Game.Resource;
using UnityEngine;

namespace Game.Skin
{
	public class SkinDescription : MonoBehaviour, ISkin
	{
		public string _id;
		public Material _material;
		public string _locKey;
		public string _iconPath;

		public string id
		{
			get { return _id; }
		}

		public Material material
		{
			get { return _material; }
		}

		public string locKey
		{
			get { return _locKey; }
		}

		public string iconPath
		{
			get { return string.Format("UI/Icons/Skins/{0}", _iconPath); }
		}
	}
}
