/*
 * Left info panel that shows the local player's battle tag, or hides the tag panel when there is
 * none, and on DoRefresh fills MiddleText with the create-clan text formatted with the minimum
 * level from clan settings.
 */
using Game.Core;
using Game.Localization;
using GameUI;
using UnityEngine;
using UnityEngine.UI;

public class ClanViewPanelElementInfo : BaseInfoPanelElement, IClanScreenLeftPanel
{
    private const string CreateClanDescriptionTag = "clan/create_panel_text";

    [SerializeField]
    private ButtonForPopup _button;

    [SerializeField] 
    private RectTransform _battleTagPanel;

    [SerializeField]
    private Text _battleTag;

    
    public Text MiddleText;         

    public ButtonForPopup Button { get { return _button; } }

    public void Start()
    {
        if (!string.IsNullOrEmpty(Player.battleTag))
        {
            if (_battleTag != null)
            {
                _battleTag.text = Player.battleTag; 
            }
        }
        else
        {
            // Hidden only when the battle tag is empty; the null checks let either field stay
            // unassigned.
            if (_battleTagPanel != null) { _battleTagPanel.gameObject.SetActive(false); }
        }
    }

    public void DoRefresh()
    {
        MiddleText.text = Game.Localization.Localization.LocalizeFormat(CreateClanDescriptionTag, ClanController.ClanSettings.CreateClanMinLevel);
    }
}
