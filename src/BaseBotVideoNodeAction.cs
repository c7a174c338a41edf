/*
 * Declares an empty Unity component; several node action components shown derive from it.
 */
using Bots.BehaviourControl;
using UnityEngine;

public class BaseBotVideoNodeAction : MonoBehaviour {
  
}
