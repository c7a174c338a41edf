/*
 * Once, at Start, sets the AspectRatioFitter ratio to the RawImage texture's width over height, so
 * the image keeps its proportions.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AspectRatioFitter))]
[RequireComponent(typeof(RawImage))]
public class ChangeLoadingSplash : MonoBehaviour
{
	public void Start()
	{
		var aspect = GetComponent<AspectRatioFitter>();
		
		var texture = GetComponent<RawImage>().texture;
		// Cast to float first so the division is not integer division; for example, 1920 by 1080
		// gives 1.777.
		aspect.aspectRatio = (float)texture.width / texture.height;
		
		texture = null;

	}
}
