/*
 * Shows the daily win bonus panel while neither chest system is enabled. On each player load it
 * picks one of three views from the player's level ranges and whether today's wins are still below
 * the bonus count, and sets the win icons. For a used-up bonus it runs a countdown to the next
 * bonus that reloads player info when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.Localization;
using Game.Core;

public class WinBonusPanel : MonoBehaviour 
{
	[SerializeField] private GameObject      _panel;
    [SerializeField] private GameObject      NoobBonusAvailable;
    [SerializeField] private GameObject      NoobBonusNotAvailable;
    [SerializeField] private GameObject      OldTimerBonusAvailable;
    [SerializeField] private Text            timer;
    [SerializeField] private WinBonusIcon[]  iconsNoob;
    [SerializeField] private WinBonusIcon[]  iconsOldTimer;
    private Coroutine _timerCoroutine;
    private bool _timerNeed;
    private bool _barNeed;
    private int _level;
    private bool _isBonusAvailable;
    private const string _timerTag = "special/new_victory_bonus_timer";

	#region MONOBEHAVIOUR METHODS

	private void OnEnable()
	{		
		Player.playerLoadedEvent += OnPlayerLoaded;
		Player.playerReloadingEvent += OnPlayerReloading;
		if (Player.isLoaded)
			UpdateVisibility();
	}
	
	private void OnDisable()
	{
		Player.playerLoadedEvent -= OnPlayerLoaded;
		Player.playerReloadingEvent -= OnPlayerReloading;
		StopTimeCoroutine();
	}

	#endregion
	
	#region PRIVATE METHODS

	private void UpdateVisibility()
	{
		if (MenuContext.ChestService.RegularChestsEnabled || MenuContext.BattleChestService.BattleChestsEnabled)
		{
			_panel.SetActive(false);
			return;
		}
		
        _panel.SetActive(true);
        _level = Player.level;
        // Both level ranges are inclusive at each end.
        _barNeed = _level >= Player.serverCustomParamsData.showNDayBonusBarFromLevel && _level <= Player.serverCustomParamsData.showNDayBonusBarToLevel;
        _timerNeed = _level >= Player.serverCustomParamsData.showNDayBonusTimerFromLevel && _level <= Player.serverCustomParamsData.showNDayBonusTimerToLevel;
        // Available while wins are fewer than reward entries, e.g. 3 entries and 2 wins today
        // gives true, 3 wins gives false.
        _isBonusAvailable = Player.serverCustomParamsData.nDayWinSoft.Count > Player.ServerPlayerData.todayWins;
		NoobBonusAvailable.SetActive(_barNeed && _timerNeed && _isBonusAvailable);
        NoobBonusNotAvailable.SetActive(_barNeed && _timerNeed && !_isBonusAvailable);
        OldTimerBonusAvailable.SetActive(_barNeed && !_timerNeed && _isBonusAvailable);

        if (_barNeed && _timerNeed && _isBonusAvailable)
        {
            SetIconsState(iconsNoob);
        }
        else if(_barNeed && !_timerNeed && _isBonusAvailable)
        {
            SetIconsState(iconsOldTimer);
        }

		if (_barNeed && _timerNeed && !_isBonusAvailable)
		{
			// Stopping first keeps a repeated load from leaving two countdowns running.
			StopTimeCoroutine();
			_timerCoroutine = StartCoroutine(TimerCoroutine());
		}
	}

	private void SetIconsState(WinBonusIcon[] icons) 
    {
        // The last icon is never set; each other icon gets true once its index reaches todayWins,
        // e.g. 2 wins with 4 icons gives false, false, true.
        for(int i = 0; i < icons.Length - 1; i ++)
        { 
            icons[i].SetIconState(i > Player.ServerPlayerData.todayWins - 1);
        }      
    }

	private IEnumerator TimerCoroutine()
	{
		while(true) 
		{
			// Times are in milliseconds and the long division truncates before the float
			// conversion, e.g. 1999 ms gives 1 second.
			float secondsToNext = (Player.serverPlayerData.nextNDayBonusTime - ServerTimeUtils.currentServerTime) / 1000L;
			if(secondsToNext <= 0.0f || timer == null)
			{
				break;
			}

			timer.text = Localization.GetFormattedText(_timerTag, false, UIUtils.GetFullStringForSeconds(secondsToNext));

			yield return new WaitForSeconds(1.0f);
		}

		// Reached after the deadline passes or if the timer text is gone.
		Player.LoadLightInfo();
	}
	#endregion
	
	#region PUBLIC METHODS

	public void OnBonusClick()
	{
        // An unavailable bonus opens the popup with 0 wins instead of today's count.
        if(_isBonusAvailable)
        {
            WinBonusPopup.Create(Player.ServerPlayerData.todayWins);
        }
        else
        {
            WinBonusPopup.Create(0);
        }
	}

	#endregion

	#region EVENTS HANDLING
	
	private void OnPlayerLoaded()
	{
		UpdateVisibility();
	}
	
	private void OnPlayerReloading()
	{
		StopTimeCoroutine();
	}

	private void StopTimeCoroutine()
	{
		if(_timerCoroutine != null)
		{
			StopCoroutine(_timerCoroutine);
			_timerCoroutine = null;
		}
	}

	#endregion
}
