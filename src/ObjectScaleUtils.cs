/*
 * Measures the combined world bounds of an object's mesh renderers and uses them to fit the object
 * within size limits. SetScaleByRenderers only ever shrinks, and always with a uniform scale.
 * CheckBoundsToObjectRelation returns, per axis, the ratio of a limit to the half-extent.
 */
using UnityEngine;

public static class ObjectScaleUtils
{
    public static Bounds GetBounds(this Transform objTransform)
    {
        Renderer[] objectRenderers = objTransform.GetComponentsInChildren<Renderer>();
        Bounds bounds = new Bounds();
        bool first = false;
        for (int j = 0; j < objectRenderers.Length; ++j)
        {
            Renderer objectRenderer = objectRenderers[j];
            if (objectRenderer.enabled == false || objectRenderer as MeshRenderer == null && objectRenderer as SkinnedMeshRenderer == null)
                continue;

            // Starting from the first renderer's bounds keeps the world origin out of the union.
            // With no matching renderer, the default zero-size bounds at the origin are returned.
            if (first == false)
            {
                bounds = objectRenderer.bounds;
                first = true;
            }
            else
            {
                bounds.Encapsulate(objectRenderer.bounds);
            }
        }
        return bounds;
    }

    public static void SetScaleByRenderers(Transform objTransform, float maxBBHeight, float maxBBLength)
    {
        if (maxBBHeight <= 0f && maxBBLength <= 0f)
            return;

        // Measuring at unit local scale keeps earlier scaling from compounding.
        objTransform.localScale = Vector3.one;
        Bounds bounds = GetBounds(objTransform);
        float scaleValue = 1f;

        // Check by height
        float height = bounds.extents.y * 2f;
        if (maxBBHeight > 0f && height > maxBBHeight)
        {
            scaleValue = maxBBHeight / height;
        }

        // Check by length
        float length = bounds.extents.x * 2f;
        if (maxBBLength > 0f && length > maxBBLength)
        {
            float scaleValueLength = maxBBLength / length;
            // For example, a height of 4 with a limit of 2 gives 0.5, and a length of 3 with a
            // limit of 1 gives 0.33; the smaller value, 0.33, is used.
            scaleValue = Mathf.Min(scaleValue, scaleValueLength);
        }

        objTransform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
    }

    public static Vector3 CheckBoundsToObjectRelation(Transform objTransform, float maxSizeX, float maxSizeY, float maxSizeZ)
    {
        var objBounds = GetBounds(objTransform);
        return new Vector3(maxSizeX / (objBounds.extents.x), maxSizeY / (objBounds.extents.y), maxSizeZ / (objBounds.extents.z));
    }
}
