/*
 * Holds one private, Inspector-serialized integer field that defaults to 200.
 */
using UnityEngine;

public class SpoilFps : MonoBehaviour
{
	[SerializeField]
	private int sleepMS = 200;
}
