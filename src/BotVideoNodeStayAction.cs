/*
 * Empty subclass of BaseBotVideoNodeAction, adding no fields or logic.
 */
using UnityEngine;

public class BotVideoNodeStayAction : BaseBotVideoNodeAction {
}
