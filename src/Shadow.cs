/*
 * On Start, loads the ShadowButton prefab from Resources, makes an instance a child of this
 * object, and sets its edges 12 units horizontally and 11 vertically outside its anchors on each
 * side. If the prefab is missing, nothing is added.
 */
using UnityEngine;
using UnityEngine.UI;

public class Shadow : MonoBehaviour
{
    private const float shadowSizeX = 12f;
    private const float shadowSizeY = 11f;
    
    private RectTransform _button;

    private string _resourcePath = "UIUtils/ShadowButton";

    private RectTransform buttonTransform
    {
        get
        {
            if (_button == null)
            {
                _button = gameObject.GetComponent<RectTransform>();
            }
            return _button;
        }
    }

    private void Start()
    {
        var button = CreateShadowButton();

        if (button == null)
        {
            return;
        }

        var rectTransform = button.GetComponent<RectTransform>();

        rectTransform.SetParent(gameObject.transform);
        rectTransform.offsetMin = new Vector2(-shadowSizeX, -shadowSizeY);
        rectTransform.offsetMax = new Vector2(shadowSizeX, shadowSizeY);
        // SetParent keeps world scale by default, so local scale is set back to one to undo any
        // scaling from the parent.
        button.transform.localScale = Vector3.one;
    }

    private GameObject CreateShadowButton()
    {
        var resource = (GameObject)Resources.Load(_resourcePath);

        if (resource == null)
        {
            return null;
        }

        var button = Instantiate(resource);

        return button;
    }
}
