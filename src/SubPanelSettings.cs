/*
 * Serializable settings for one sub-panel: its prefab, whether it shows only when named by mail,
 * and whether its plus button shows.
 */
using UnityEngine;

[System.Serializable]
public class SubPanelSettings
{
    public GameObject SubPanelPrefab;
    public bool IsOptional;
    public bool WithPlusBtn;
}
