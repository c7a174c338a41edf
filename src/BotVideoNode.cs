/*
 * Declares an empty Unity component with no fields or behaviour.
 */
using Bots.BehaviourControl;
using UnityEngine;

public class BotVideoNode : MonoBehaviour {
 
}
