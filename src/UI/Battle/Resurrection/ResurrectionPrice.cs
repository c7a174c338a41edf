/*
 * On each enable, shows the price of resurrecting a broken mech. It shows the token price when the
 * player has enough tokens or the component is tokens-only, and otherwise the hard currency price
 * if that is affordable. With no broken mechs, or with neither price affordable, the object hides
 * itself.
 */
using Game.Core;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Battle.Resurrection
{
    public class ResurrectionPrice : ResurrectionDependentHudProvider
    {
        [SerializeField]
        private Image _currencyIcon;

        [SerializeField]
        private Text _currencyValue;

        [SerializeField]
        private bool _tokensOnly;

        private const string TokenTag = "Token";
        private const string HardTag = "Hard";

        private void OnEnable()
        {
            if (SpawnPanelUtilities.HasBrokenMechs())
            {
                if (MatchContext.ResurrectionService.HaveEnoughTokens() || _tokensOnly)
                {
                    _currencyValue.text = MatchContext.ResurrectionService.GetTokenResurrectionPrice().ToString();
                    ChangeIconById.Change(TokenTag, _currencyIcon.gameObject);
                    return;
                }

                if (MatchContext.ResurrectionService.HaveEnoughHard())
                {
                    _currencyValue.text = MatchContext.ResurrectionService.GetHardResurrectionPrice().ToString();
                    ChangeIconById.Change(HardTag, _currencyIcon.gameObject);
                    return;
                }
            }

            // Nothing in this component re-enables the object, so OnEnable only runs again if
            // something else activates it.
            gameObject.SetActive(false);
        }
    }
}
