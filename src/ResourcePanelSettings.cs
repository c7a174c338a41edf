/*
 * Inspector settings: the panel prefab used by both panel kinds, plus the fixed sub-panel list
 * used by ResourcePanel.
 */
using UnityEngine;

public class ResourcePanelSettings : ResourcePanelSettingsBase
{
    public SubPanelSettings[] SubPanels;
}

public class ResourcePanelSettingsBase:MonoBehaviour
{
    public GameObject PanelPrefab;
}
