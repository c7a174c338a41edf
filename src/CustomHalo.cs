/*
 * Holds the color and size that CustomHaloController gives the halo particle it emits here.
 */
using UnityEngine;

public class CustomHalo : MonoBehaviour
{
	public Color Color;
	public float Size;
}
