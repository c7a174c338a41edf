/*
 * Publishes the assigned canvas through a static property once Start runs.
 */
using UnityEngine;


public class CanvasGameplayUIProvider:MonoBehaviour
{
	public Canvas canvas;
	public static Canvas instance {get; private set;}

	private void Start() {
		instance = canvas;
	}
}
