/*
 * Before each render of the attached camera, computes three inverse camera matrices and publishes
 * them as global shader matrices. It runs in edit mode and in the scene view. Because the matrices
 * are global, each rendering camera that has this component overwrites the values left by the
 * previous one.
 */
using UnityEngine;

[ExecuteInEditMode]
[ImageEffectAllowedInSceneView]
[RequireComponent(typeof(Camera))]
public class InvertedViewProjectionProvider : MonoBehaviour
{
  private static class Uniforms {
    internal static readonly int _InvertedViewProjection = Shader.PropertyToID("_InvertedViewProjection");
    internal static readonly int _InvertedView = Shader.PropertyToID("_InvertedView");

    internal static readonly int _InvertedProjection = Shader.PropertyToID("_InvertedProjection");
  }

  private Camera _thisCamera;
  
  void OnEnable()
  {
    // The camera is fetched on enable, so OnPreRender relies on OnEnable having run first.
    _thisCamera = GetComponent<Camera>();
  }

	void OnDisable()
	{
		
	}

	void OnPreRender()
  {
    var view = _thisCamera.worldToCameraMatrix;
    // Converts the camera projection to the current graphics API's clip-space conventions; false
    // means the camera is not rendering into a render texture.
    var proj = GL.GetGPUProjectionMatrix(_thisCamera.projectionMatrix, false);
    var viewProj = proj * view;
    // Inverting projection times view maps clip-space positions back to world space.
    var worldFromClipMatrix = viewProj.inverse;
    Shader.SetGlobalMatrix(Uniforms._InvertedViewProjection, worldFromClipMatrix);

    var worldFromViewMatrix = _thisCamera.cameraToWorldMatrix;
    Shader.SetGlobalMatrix(Uniforms._InvertedView, worldFromViewMatrix);

    // The inverse of the GPU projection maps clip-space positions back to view space.
    var clipFromViewMatrix = proj.inverse;
    Shader.SetGlobalMatrix(Uniforms._InvertedProjection, clipFromViewMatrix);
  }
}
