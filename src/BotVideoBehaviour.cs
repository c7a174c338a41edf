/*
 * Declares an empty Unity component that implements the IBotVideoBehaviour interface.
 */
using Bots.BehaviourControl;
using UnityEngine;

public class BotVideoBehaviour : MonoBehaviour, IBotVideoBehaviour {
}
