/*
 * Resource panel whose currencies are set by mail instead of by settings. Setup stores the
 * settings and a host before any message arrives. Each SetupGenericCurrenciesPanelMailMessage
 * aimed at this host, or at no host, destroys the current sub-panels and builds one for each
 * listed currency from the shared sub-panel prefab.
 */
using System.Collections.Generic;
using Game.Logs;
using Game.Mail;
using GameUI;
using static Price;
using UnityEngine;

public class GenericResourcePanelSettings : ResourcePanelSettingsBase
{
    public GameObject SubPanelPrefab;
}

public class GenericResourcesPanel : ResourcePanelBase,
    IMailSubscriber<SetupGenericCurrenciesPanelMailMessage>
{
    private GenericResourcePanelSettings _settings;
    /// <summary>
    /// Compared by reference with message hosts; a message with a null host reaches every panel.
    /// </summary>
    protected object _host;

    private readonly SubLogger _logger = LoggersRepository.Get(typeof(ResourcePanelBase));

    private void Awake()
    {
        MailMessenger.Subscribe(this);
    }

    private void OnDestroy()
    {
        MailMessenger.Unsubscribe(this);
    }

    public void Setup(GenericResourcePanelSettings settings, object host)
    {
        _settings = settings;
        _host = host;
    }

    public void MailReceived(SetupGenericCurrenciesPanelMailMessage message)
    {
        // A message with host A is ignored by a panel set up with host B and handled by a panel
        // set up with host A.
        if (message.Host != null && message.Host != _host)
            return;
        if (_settings.PanelPrefab == null || _settings.SubPanelPrefab == null)
            return;

        foreach (var subpanel in _subPanels)
        {
            // Destroy takes effect at the end of the frame, but the list is cleared now so the new
            // sub-panels replace the old ones.
            Destroy(subpanel.gameObject);
        }
        _subPanels.Clear();

        List<GenericCurrencySetup> currencies = message.Currencies;
        foreach (var currency in currencies)
        {
            var subPanelSettings = new SubPanelSettings
            {
                IsOptional = currency.IsOptional,
                SubPanelPrefab = _settings.SubPanelPrefab,
                WithPlusBtn = currency.WithPlusBtn
            };
            // Create without Construct, because the currency must be set first, as the base
            // Construct reads it.
            var subpanel = BaseSubPanel.Create(subPanelSettings);

            if (subpanel == null)
                continue;
            _subPanels.Add(subpanel);

            // A sub-panel that is not a GenericCurrencySubPanel stays in the list but is never
            // constructed or parented.
            var genericCurrencySubPanel = subpanel as GenericCurrencySubPanel;
            if (genericCurrencySubPanel != null)
            {
                genericCurrencySubPanel.SetupCurrency(currency.Type);
                genericCurrencySubPanel.Construct();
                genericCurrencySubPanel.SetParent(_container);
            }
        }
    }
}
