/*
 * Sends Facebook app events for a level reached, a finished tutorial and a purchase. Each helper
 * returns silently when the Facebook SDK is not initialized.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public static class FacebookAnaliticUtils
{
    public static void LogAchievedLevelEvent(int level)
    {
        if (!FB.IsInitialized)
            return;
        
        var param = new Dictionary<string, object>();  
        // The level is sent as a string under the fb_level key.
        param["fb_level"] = level.ToString();
        FB.LogAppEvent("fb_mobile_level_achieved", null, param);   
    }
    
    public static void LogCompletedTutorialEvent()
    {
        if (!FB.IsInitialized)
            return;
        
        FB.LogAppEvent("fb_mobile_tutorial_completion", null, null);
    }

    public static void LogPurchaseEvent(float amount, string currency, Dictionary<string, object> parameters)
    {
        if (!FB.IsInitialized)
            return;
        
        FB.LogPurchase(amount, currency, parameters);
    }
}
