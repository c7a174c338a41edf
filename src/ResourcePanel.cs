/*
 * Resource panel built from a fixed list of sub-panel settings. Each entry with a prefab is
 * instantiated, constructed at once and placed under the container, and null entries or entries
 * without a prefab are skipped.
 */
using Game.Mail;
using static Price;
using UnityEngine;

public class ResourcePanel : ResourcePanelBase
{
    public void Setup(ResourcePanelSettings settings)
    {
        for (int i = 0; i < settings.SubPanels.Length; i++)
        {
            if (settings.SubPanels[i] == null || settings.SubPanels[i].SubPanelPrefab == null)
                continue;
            BaseSubPanel panel = BaseSubPanel.CreateAndConstruct(settings.SubPanels[i]);

            if (panel != null)
            {
                panel.SetParent(_container);
                _subPanels.Add(panel);
            }
        }
    }
}
