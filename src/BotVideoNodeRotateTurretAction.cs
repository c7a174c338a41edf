/*
 * Empty subclass of BaseBotVideoNodeAction; BotVideoNodeAttackAction derives from it.
 */
using Bots.BehaviourControl;
using UnityEngine;

public class BotVideoNodeRotateTurretAction : BaseBotVideoNodeAction {
}
