/*
 * Once at Start, multiplies the object's local scale by bigScreenScale or smallScreenScale,
 * depending on the screen's physical height.
 */
using UnityEngine;

public class ScaleByType : MonoBehaviour 
{
    public float smallScreenScale = 1;
    public float bigScreenScale = 0.5f;
    private float _iphone6inches = 2.3006134f;

    void Start () 
    {
        Vector3 scale = this.gameObject.transform.localScale;
        if (IsRunningOnBigScreen())
        {
            scale *= bigScreenScale;
        }
        else
        {
            scale *= smallScreenScale;
        }

        this.gameObject.transform.localScale = scale;
	}

    private bool IsRunningOnBigScreen()
    {
        // Pixel height divided by dots per inch gives inches; for example 1920 px at 400 dpi is
        // 4.8, above the threshold, so bigScreenScale applies.
        float screenDiagonal = (float)Screen.height / Screen.dpi;
        if (screenDiagonal > _iphone6inches)
        {
            return true;
        }

        return false;
    }
}
