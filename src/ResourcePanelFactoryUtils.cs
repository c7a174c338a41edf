/*
 * Instantiates a resource panel prefab and sets it up according to the concrete type of its
 * settings. ResourcePanelSettings gives a ResourcePanel that is filled at once, and
 * GenericResourcePanelSettings gives a GenericResourcesPanel bound to the host and filled later by
 * mail. Null settings or any other settings type yield null.
 */
using Game.Logs;
using Game.Mail;
using UnityEngine;

public static class ResourcePanelFactoryUtils
{
    public static ResourcePanelBase Create(ResourcePanelSettingsBase settings, object host)
    {
        var _logger = LoggersRepository.Get(typeof(ResourcePanelBase));

        if (settings == null)
            return null;

        // The two settings classes are siblings, so at most one of these type checks matches.
        if (settings is ResourcePanelSettings)
        {
            var resourcePanelObject = Object.Instantiate(settings.PanelPrefab);
            var genericResourcesPanel = resourcePanelObject.GetComponent<ResourcePanel>();

            genericResourcesPanel.Setup((ResourcePanelSettings) settings);

            return genericResourcesPanel;
        }
        if (settings is GenericResourcePanelSettings)
        {
            var genericResourcePanelObject = Object.Instantiate(settings.PanelPrefab);
            var genericResourcesPanel = genericResourcePanelObject.GetComponent<GenericResourcesPanel>();

            genericResourcesPanel.Setup((GenericResourcePanelSettings) settings, host);

            return genericResourcesPanel;
        }
        return null;
    }

}
