/*
 * Static helpers set the sprite of an Image from a string id, using the ChangeIconById component
 * on the same object as the lookup table. Ids are matched first against the inspector list. If no
 * entry matches and a collection is assigned, the SpriteCollection is searched, with the optional
 * comparer. The overloads add fallbacks: trying several ids in order, or falling back to a default
 * id.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GameUI;
using Solvovel.App.Utils.Extensions;

public class ChangeIconById : MonoBehaviour
{
    [System.Serializable]
    public class IconById
    {
        public string id;
        public Sprite icon;
    }

    public IconById[] iconById;
    [SerializeField] private SpriteCollection _collection;
    [SerializeField] private ScriptableStringComparer _stringComparer;

    private WaitForSeconds _timeDelta;
    
    public static bool ChangeOrDisable(string id, GameObject go)
    {
        var changed = Change(id, go);
        go.GetComponent<Image>().TryEnable(changed);
        return changed;
    }
    
    public static bool Change(GameObject go, params string[] ids)
    {
        foreach (var id in ids)
        {
            if (Change(id, go))
                return true;
        }
        return false;
    }

    /// <summary>
    /// An empty id disables the Image and returns false. Any other id enables it; if no sprite is
    /// found, the old sprite stays and false is returned.
    /// </summary>
    public static bool Change(string id, GameObject go)
    {
        Image im = go.GetComponent<Image>();
        if (string.IsNullOrEmpty (id))
            im.enabled = false;
        else
        {
            im.enabled = true;
            ChangeIconById c = go.GetComponent<ChangeIconById>();
            Sprite sp	= c.GetSpriteById(id);
            if (sp != null)
            {
                im.sprite		= sp;
                // Clearing overrideSprite makes the newly assigned sprite the one displayed.
                im.overrideSprite = null;
                return true;
            }
        }
        return false;
    }

    public static void Change(string id, string defaultId, GameObject go)
    {
        var changed = Change(id, go);
        if (!changed)
        {
            Change(defaultId, go);
        }
    }

    private Sprite GetSpriteById(string id)
    {
        foreach (var iconById in this.iconById)
        {
            if (iconById.id == id)
                return iconById.icon;
        }
        return _collection != null
            ? (_stringComparer != null
                ? _collection.GetSpriteOrDefault(id, _stringComparer.Comparer)
                : _collection.GetSpriteOrDefault(id))
            : null;
    }

    void OnDestroy()
    {
        foreach (var iconById in this.iconById)
        {
            iconById.icon = null;
        }
    }
}
