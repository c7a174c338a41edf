/*
 * Maps ids to Resources paths and loads the matching sprite into the object's Image on every
 * change. An empty id makes the Image fully transparent instead of disabling it. A missing Image,
 * an unknown id or a failed load leaves the sprite unchanged.
 */
using UnityEngine.UI;
using UnityEngine;

public class ChangeIconByIdFromPath : MonoBehaviour
{
	[System.Serializable]
	public class IconById
	{
		public string id;
		public string iconPath;
	}

	public IconById[] iconById;

	private Sprite GetSpriteById(string id)
	{
		for (int i = 0; i < iconById.Length; i++)
		{
			if (iconById[i].id == id)
			{
				Sprite sp = (Sprite)Resources.Load(iconById[i].iconPath, typeof(Sprite));
				return sp;
			}
		}
		return null;
	}

	public static void Change(string id, GameObject go)
	{
		Image im = go.GetComponent<Image>();
		if (im == null)
			return;
		if (string.IsNullOrEmpty(id))
			im.color = new Color(0, 0, 0, 0);
		else
		{
			im.color = new Color(255, 255, 255, 255);
			ChangeIconByIdFromPath c = go.GetComponent<ChangeIconByIdFromPath>();
			Sprite sp = c.GetSpriteById(id);
			if (sp != null)
			{
				im.sprite = sp;
				im.overrideSprite = null;
			}
		}
	}
}
