/*
 * Reads attribution data as a JSON object and forwards its parameters to analytics. A payload with
 * a campaign key is forwarded as it is and sets the campaign name, which is also passed to the
 * AppsFlyer service. Otherwise the link key's URL query is parsed into parameters, its campaign
 * sets the name and the reattribution flag, and the target screen is shown at once if the player
 * is loaded. If not, the flag stays set for a later ShowTargetScreen call, which clears it before
 * showing.
 */
using System.Collections.Generic;
using Game.Core;
using GameUI;
using UnityEngine;
using System.Text.RegularExpressions;
using MiniJSON;

public class DeeplinkingService : Service
{
    private string _campaignName;

    private const string CampaignKey = "campaign";
    private const string LinkKey = "link";

    public bool HasReattributionCampaign { get; set; }
    public ScreensManager.Screens TargetScreen { get; private set; }

    /// <summary>
    /// Write-only; each assignment also forwards the name to the AppsFlyer service.
    /// </summary>
    string CampaignName
    {
        set
        {
            _campaignName = value;
            ApplicationContext.AppsFlyerService.SetCampaignId(_campaignName);
        }
    }

    private const string TestCampaignName = "DEFAULT123";

    public override void Begin()
    {
    }

    public override void End()
    {
    }

    public void AttachAttributionData(string attributionData)
    {
        if (string.IsNullOrEmpty(attributionData))
            return;

        Dictionary<string, object> dict = Json.Deserialize(attributionData) as Dictionary<string, object>;

        // JSON that is not an object, or an empty object, is ignored.
        if( dict == null || dict.Count == 0)
            return;

        //classic attribution
        if (dict.ContainsKey(CampaignKey))
        {
            CampaignName = dict[CampaignKey] as string;
            AnalyticsUtils.AttachAttributionData(dict);
            return;
        }

        //reattribution
        if ( dict.ContainsKey(LinkKey) )
        {
            string link = dict[LinkKey] as string;
            Dictionary<string, object> params_dic = ParseAttributionLink(link);
            AnalyticsUtils.AttachAttributionData(params_dic);
        }
    }

    private Dictionary<string, object> ParseAttributionLink(string link)
    {
        Dictionary<string, object> params_dic = ParseQueryString((new System.Uri(link)).Query);

        if (params_dic.ContainsKey(CampaignKey))
        {
            CampaignName = params_dic[CampaignKey] as string;
        }

        // If the link has no campaign parameter, the flag reflects whatever name an earlier call
        // stored.
        HasReattributionCampaign = !string.IsNullOrEmpty(_campaignName);

        HandleCampaignName();

        return params_dic;
    }

    private Dictionary<string, object> ParseQueryString(string query)
    {
        // Uri.Query keeps its leading question mark, so everything up to and including the first
        // one is dropped. For example, "?c=spring&x=1" becomes {campaign: spring, x: 1}.
        if (query.Contains("?"))
        {
            query = query.Substring(query.IndexOf("?") + 1);
        }

        Dictionary<string, object> parms = new Dictionary<string, object>();

        string[] paramList = Regex.Split(query, "&");

        for (int i = 0; i < paramList.Length; i++)             
        {
            // A segment without an equals sign is stored with an empty value; for "a=b=c" only "b"
            // is kept as the value.
            string[] cur_param = Regex.Split(paramList[i], "=");
            if (cur_param.Length > 1)
            {
                // The short name "c" is stored under the campaign key so ParseAttributionLink
                // finds it.
                string paramName = (cur_param[0].Equals("c"))? CampaignKey : cur_param[0];
                string paramValue = cur_param[1];
                parms.Add(paramName, paramValue); 
            }
            else
            {
                parms.Add(cur_param[0], string.Empty);
            }
        }

        return parms;
    }

    public void HandleCampaignName()
    {
        switch (_campaignName)
        {
            case TestCampaignName:
                break;
        }

        // When the player is not loaded yet, the screen waits for a later ShowTargetScreen call.
        if (Player.isLoaded)
        {
            ShowTargetScreen();
        }
    }

    public void ShowTargetScreen()
    {
        if (!HasReattributionCampaign)
            return;

        // Clearing the flag first means repeated calls show the screen once per flagged campaign.
        HasReattributionCampaign = false;

        UIScreen.Show(TargetScreen);
    }
}
