/*
 * Shows one rendered texture in several RawImage elements at once, sizing the render from the
 * first image and pushing each delivered texture into every image in the list.
 */
using System.Collections.Generic;
using GameUI;
using UnityEngine.UI;
using UnityEngine;
using Scripts.Utils;

[AddComponentMenu("UI/WR Custom/Equipment renderer multiple")]
public class EquipmentRendererMultiple : EquipmentRendererBase
{
    [SerializeField]
    private List<RawImage> _images = new List<RawImage>();

    public List<RawImage> Images
    {
        get
        {
            return _images;
        }

    }

    /// <summary>
    /// Detaches the texture from each image before the base destroys it, so no image keeps a
    /// reference to a destroyed texture.
    /// </summary>
    private void OnDestroy()
    {
        if (_images != null)
        {
            for (int i = 0, j = _images.Count; i < j; i++)
            {
                if (_images[i] != null)
                {
                    _images[i].texture = null;
                }
            }
        }

        base.OnDestroy();
    }

    protected override Vector2 GetRenderSize()
    {
        // Needs at least one image in the list, and the first one alone decides the render size.
        return _images[0].GetScreenSize();
    }

    /// <summary>
    /// Assigns the texture to each non-null image, toggling its object and marking it dirty so it
    /// redraws, then calls the base to complete.
    /// </summary>
    protected override void OnRenderComplete(Texture data)
    {
        if (_images != null)
        {
            for (int i = 0, j = _images.Count; i < j; i++)
            {
                if (_images[i] != null)
                {
                    _images[i].gameObject.SetActive(false);
                    _images[i].texture = data;
                    _images[i].gameObject.SetActive(true);
                    _images[i].SetAllDirty();
                }
            }
        }

        base.OnRenderComplete(data);
    }
}
