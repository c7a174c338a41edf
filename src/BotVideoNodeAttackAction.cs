/*
 * Empty subclass of BotVideoNodeRotateTurretAction, adding no fields or logic.
 */
using Bots.BehaviourControl;
using UnityEngine;

public class BotVideoNodeAttackAction : BotVideoNodeRotateTurretAction {

}
