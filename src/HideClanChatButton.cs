using Game.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows or hides its own GameObject: in chat mode while the player has a clan, otherwise once the
/// player level reaches the clan minimum.
/// </summary>
public class HideClanChatButton : MonoBehaviour
{
    [SerializeField]
    bool IsForChat;

    protected virtual void Awake()
    {
        if (IsForChat)
        {
            // Sets the initial state now; the clan-updated event only covers later changes.
            toggleButton(MenuContext.ClanController.MyClanInstance != null, true);
            MenuContext.ClanController.OnMyClanUpdated += toggleButton;
        }
        else
        {
            if (Player.level >= ClanController.ClanSettings.MinClanParticipantLevel)
            {
                toggleButton(true);
            }
            else
            {
                toggleButton(false);
                // Subscribes only while below the level threshold, so OnDestroy must unsubscribe
                // under the same condition.
                Player.playerLevelUpEvent += activate;
            }           
        }
    }

    private void OnDestroy()
    {
        if (IsForChat)
        {
            MenuContext.ClanController.OnMyClanUpdated -= toggleButton;
        }
        else
        {
            // Mirrors the condition in Awake; a level-up removes the subscription in activate. If
            // the level threshold changed between the two calls, the subscription made in Awake
            // might not be the one removed here.
            if (Player.level < ClanController.ClanSettings.MinClanParticipantLevel)
            {
                Player.playerLevelUpEvent -= activate;
            }
        }
    }

    void activate()
    {
        Player.playerLevelUpEvent -= activate;
        toggleButton(true);
    }

    void toggleButton(bool myClan, bool redraw = false)
    {
        gameObject.SetActive(myClan);
    }
}
