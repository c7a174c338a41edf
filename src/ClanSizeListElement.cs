/*
 * Fills one row of a clan level table with a progression step's experience and capacity as
 * formatted money strings. When my is set, it swaps to the highlighted background and turns the
 * icon and capacity text white.
 */
using BattleMechs.Client.Api.Clan;
using BattleMechs.Client.Api.V1.Festival;
using Game.Core;
using GameUI;
using UnityEngine;
using UnityEngine.UI;

public class ClanSizeListElement : MonoBehaviour {


    [SerializeField] private Text _exp;
    [SerializeField] private Text _cap;
    [SerializeField] private GameObject _bg;
    [SerializeField] private GameObject _myBg;
    [SerializeField] private Image _icon;


    public void Setup(BattleMechs.Client.Api.V1.Festival.ClanLevelProgressionStep step, bool odd, bool my)
    {
        _exp.text = UIUtils.GetFormattedStringForMoney(step.Exp);
        _cap.text = UIUtils.GetFormattedStringForMoney(step.Capacity);
        // Odd rows get alpha 0.3 and even rows 0.5, so adjacent rows alternate in shade.
        _bg.GetComponent<CanvasGroup>().alpha = (odd) ? 0.3f : 0.5f;
        if (my)
        {
            _bg.SetActive(false);
            _myBg.SetActive(true);
            _icon.color = Color.white;
            _cap.color = Color.white;
        }


    }
}
