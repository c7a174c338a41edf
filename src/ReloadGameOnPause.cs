/*
 * Reloads the game into the boot scene when the app returns from a pause longer than
 * minimalDelayInSeconds. Pause and resume times are taken from server time in seconds. The reload
 * is skipped while a session reported by HelpshiftStatusMailMessage is open, while a video ad is
 * showing, or when the current screen's name contains a stop-listed screen. The two flags are kept
 * current through mail subscriptions made in Awake.
 */
using System;
using UnityEngine;
using Game.Core;
using Game.Mail;
using GameUI;

public class ReloadGameOnPause : MonoBehaviour, IMailSubscriber<HelpshiftStatusMailMessage>,
    IMailSubscriber<AdsShowStatusMailMessage>
{
    public string bootSceneName = "Menu";
    public bool dontDestroy = false;
    public long minimalDelayInSeconds = 5;
    public ScreensManager.Screens[] StopList;
    private static GameObject _instance;

    private bool _helpshiftSessionStarted;
    private bool _videoAdIsShowing;


    private long _pauseStartTime;
    private long _pauseEndTime;

    protected virtual void Awake()
    {
        // Only the first instance survives. Later copies destroy their own game object and never
        // subscribe.
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = gameObject;
        if (dontDestroy)
        {
            DontDestroyOnLoad(_instance);
        }

        _pauseStartTime = -1;
        _pauseEndTime = -1;

        MailMessenger.Subscribe<HelpshiftStatusMailMessage>(this);
        MailMessenger.Subscribe<AdsShowStatusMailMessage>(this);
    }

    protected virtual void OnDestroy()
    {
        MailMessenger.Unsubscribe<HelpshiftStatusMailMessage>(this);
        MailMessenger.Unsubscribe<AdsShowStatusMailMessage>(this);
    }

    private void OnApplicationPause(bool pause)
    {
        // Unity passes true on pause and false on resume, so the flag is inverted into a focus
        // value.
        Check(!pause);
    }

    private void Check(bool focus)
    {
        //Player not initialized yet, Menu don't loaded
        if (!Player.isLoaded) 
            return;

        if (_instance != null && !focus)
        {
            // Dividing by 1000 makes both stamps whole seconds, which matches the unit of
            // minimalDelayInSeconds.
            _pauseStartTime = ServerTimeUtils.currentServerTime/1000;
        }

        if (_instance != null && focus)
        {
            _pauseEndTime = ServerTimeUtils.currentServerTime/1000;
            LoadLevelAfterInterval();
        }
    }

    private void LoadLevelAfterInterval()
    {
        // For example, a pause at 1000 s and a resume at 1007 s gives 7, which exceeds the default
        // of 5 and triggers a reload; an interval of exactly 5 does not.
        var interval = _pauseEndTime - _pauseStartTime;
        if (interval > minimalDelayInSeconds)
        {
            if (_helpshiftSessionStarted)
            {
                return;
            }

            if (_videoAdIsShowing)
            {
                return;
            }

            var screen = MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen;
            if (screen != null)
            {
                for (int i = 0; i < StopList.Length; ++i)
                {
                    // Compares by substring of the screen object's name against the enum name, so
                    // one stop-list entry also covers any name that merely contains it.
                    if (screen.name.Contains(StopList[i].ToString()))
                    {
                        return;
                    }
                }
            }

            Player.Reload("reload_on_pause", bootSceneName);
        }
    }

    public void MailReceived(HelpshiftStatusMailMessage message)
    {
        if (message.Status == HelpshiftStatusMailMessage.HelpshiftStatus.SessionStarted)
        {
            _helpshiftSessionStarted = true;
        }
        else if (message.Status == HelpshiftStatusMailMessage.HelpshiftStatus.SessionEnded)
        {
            _helpshiftSessionStarted = false;
        }
    }

    public void MailReceived(AdsShowStatusMailMessage message)
    {
        _videoAdIsShowing = message.IsShowing;
    }
}
