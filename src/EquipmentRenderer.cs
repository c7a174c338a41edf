/*
 * Shows the texture produced by the base renderer in a RawImage and keeps the last texture. A
 * RawImage assigned after rendering completes gets that texture at once. A replaced or destroyed
 * image has its texture cleared.
 */
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
[AddComponentMenu("UI/WR Custom/Equipment renderer")]
public class EquipmentRenderer : EquipmentRendererBase
{
    private RawImage _image;
    private Texture _texture;

    public RawImage Image
    {
        get
        {
            return _image;
        }
        set
        {
            if (value == _image)
                return;

            // The outgoing image stops showing the texture.
            if (_image != null)
                _image.texture = null;

            _image = value;

            if (_image != null && Complete)
                OnRenderComplete(_texture);
        }
    }

    private void OnDestroy()
    {
        if (_image != null)
            _image.texture = null;
        base.OnDestroy();
    }

    protected override Vector2 GetRenderSize()
    {
        // The RawImage is fetched from this object when none was assigned.
        _image = _image ?? GetComponent<RawImage>();

        return _image.GetScreenSize();
    }

    protected override void OnRenderComplete(Texture data)
    {
        _texture = data;
        if (_image != null)
        {
            // The object is toggled around the assignment, and SetAllDirty requests a rebuild of
            // layout, vertices and material.
            _image.gameObject.SetActive(false);
            _image.texture = data;
            _image.gameObject.SetActive(true);
            _image.SetAllDirty();
        }

        base.OnRenderComplete(data);
    }
}
