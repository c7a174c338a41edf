/*
 * Shows the silver reward for the next win-bonus step and counts down to the next bonus time. The
 * countdown refreshes once a second in a coroutine run on the shared coroutine runner. The popup
 * closes itself when the countdown reaches zero and stops the coroutine when destroyed.
 */
using System.Collections.Generic;
using Game.Core;
using GameUI;
using Solvovel;
using UnityEngine;
using UnityEngine.UI;

public class WinBonusPopup : Window
{
    [SerializeField]
    private Text _timer;
    [SerializeField]
    private Text _scCount;
    private int _nextwinNumber;

    private Coroutine _timerCoroutine;

    private const string _timerTag = "special/new_victory_bonus_help_timer";
    private const string _scCountTag = "+{0}";

    public static WinBonusPopup Create(int nextWinNumber)
    {
        WinBonusPopup toReturn = UIUtils.InstantinateElement("UI/Popups/WinBonusPopup").GetComponent<WinBonusPopup>();
        toReturn._nextwinNumber = nextWinNumber;
        return toReturn;
    }

    public override void Start()
    {
        base.Start();
        int maxDays = Player.serverCustomParamsData.nDayWinSoft.Count;
        // Indices past the end of the reward list yield 0; with 3 entries, steps 0 to 2 read the
        // list and step 3 shows "+0".
        int scCount = _nextwinNumber <= maxDays - 1 ? Player.serverCustomParamsData.nDayWinSoft[_nextwinNumber] : 0;
        _scCount.text = string.Format(_scCountTag, scCount);
        // The coroutine runs on the shared runner rather than on this component, so OnDestroy must
        // stop it explicitly.
        _timerCoroutine = ApplicationContext.CoroutineRunner.Start(TimerCoroutine());
    }

    public override void OnDestroy()
    {
        if (_timerCoroutine != null)
        {
            ApplicationContext.CoroutineRunner.Stop(_timerCoroutine);
            _timerCoroutine = null;
        }
    }

    System.Collections.IEnumerator TimerCoroutine()
    {
        while (true)
        {
            // The difference is divided by 1000 before formatting as seconds; a difference of
            // 65000 gives 65.
            float timeToNext = (Player.serverPlayerData.nextNDayBonusTime - ServerTimeUtils.currentServerTime) / 1000;
            if (timeToNext <= 0f)
            {
                // Once the bonus time has passed, the popup closes and the loop ends.
                Close();
                break;
            }
            _timer.text = Game.Localization.Localization.GetFormattedText(_timerTag, false, UIUtils.GetFullStringForSeconds(timeToNext));
            yield return new WaitForSeconds(1f);
        }
    }
}
