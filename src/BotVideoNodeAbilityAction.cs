/*
 * Empty subclass of BaseBotVideoNodeAction, adding no fields or logic.
 */
using Bots.BehaviourControl;
using UnityEngine;

public class BotVideoNodeAbilityAction : BaseBotVideoNodeAction {

}
