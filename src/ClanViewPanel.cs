/*
 * Rebuilds the panel from a list of prefab paths, keeping one instance per path in _cache and
 * reusing it on later rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;
using GameUI;
using Game.Common;

public class ClanViewPanel : BaseInfoPanel
{

    public IClanScreenLeftPanel LeftPanel
    {
        get;
        private set;
    }

    public ClanViewPanelElementListBase MiddlePanel
    {
        get;
        private set;
    }

    Dictionary<string, MonoBehaviour> _cache = new Dictionary<string, MonoBehaviour>();

    public void RebuildScreen(string[] prefabPaths)
    {
        HideAll();

        LeftPanel = null;
        MiddlePanel = null;
        for (int i = 0; i < prefabPaths.Length; i++)
        {
            MonoBehaviour newElement;
            // A cached element is reactivated after HideAll; a new one is created once and cached
            // under its path.
            if (_cache.ContainsKey(prefabPaths[i]))
            {
                newElement = _cache[prefabPaths[i]];
                newElement.gameObject.SetActive(true);
            }
            else
            {
                newElement = AddElement(prefabPaths[i]); 
                _cache.Add(prefabPaths[i], newElement);
            }
            // Sibling order follows the array order. An element providing IClanScreenLeftPanel
            // becomes LeftPanel, otherwise one with a ClanViewPanelElementListBase becomes
            // MiddlePanel; if several match, the last in the array wins.
            newElement.transform.SetSiblingIndex(i);
            var leftPanel = Iface.FindIface<IClanScreenLeftPanel>(newElement);
            if (leftPanel != null)
            {
                LeftPanel = leftPanel;
            }
            else if (newElement.GetComponent<ClanViewPanelElementListBase>() != null)
            {
                MiddlePanel = newElement.GetComponent<ClanViewPanelElementListBase>();
            }
        }
    }

}
