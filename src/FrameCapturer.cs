/*
 * Captures the UI into a PNG. MakeScreenShot enables the component, and the next Update disables
 * it again, so each request renders once. Update renders every active camera that draws the UI
 * layer into a shared render texture, in ascending depth, and attaches a post-render callback to
 * the topmost camera. OnPostRender then, unless previewing, copies the texture to the screen,
 * reads it back, writes a timestamped PNG under persistent data and raises CaptureFinished. It
 * removes the callback component in every case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Scripts.Utils;
using UnityEngine;

public class FrameCapturer : MonoBehaviour
{
  public List<Camera> cameras;
  public bool preview = true;
  public int stepsCount;

  public RenderTexture newRT;
  public Color clearColor = new Color(1, 1, 1, 0);
  public string lastSavedScreenShot;
  public Action CaptureFinished;

  private void Awake()
  {
    newRT = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
    lastSavedScreenShot = Application.persistentDataPath + "/UICaptures";
  }

  public void MakeScreenShot(bool isPreview)
  {
    preview = isPreview;
    enabled = true;
  }

  public void Update()
  {
    enabled = false;

    cameras = new List<Camera>(FindObjectsOfType<Camera>());
    cameras.RemoveAll(cam => (cam.cullingMask & LayerMask.GetMask("UI")) == 0 || !cam.gameObject.activeInHierarchy);
    cameras.Sort((a, b) => a.depth.CompareTo(b.depth));

    // If no active camera draws the UI layer, the list is empty and this index throws.
    cameras[cameras.Count - 1].gameObject.AddComponent<CameraPostRenderCallback>().OnCameraPostRender = OnPostRender;

    for (int i = 0; i < cameras.Count; i++)
    {
      var cam = cameras[i];

      cam.targetTexture = newRT;
      CameraClearFlags prevFlags = cam.clearFlags;
      Color prevColor = cam.backgroundColor;

      // Only the deepest camera clears to clearColor, which is transparent white by default, so
      // later cameras composite over it. Its flags and colour are restored after it renders.
      if (i == 0)
      {
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = clearColor;
      }

      cam.Render();

      cam.targetTexture = null;
      if (i == 0)
      {
        cam.clearFlags = prevFlags;
        cam.backgroundColor = prevColor;
      }
    }
  }

  public void OnPostRender()
  {
    if (!this.preview)
    {
      Graphics.Blit(newRT, null);
      var width = Screen.width;
      var height = Screen.height;
      Texture2D image = new Texture2D(width, height, TextureFormat.ARGB32, false);
      image.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
      if (!Directory.Exists(Application.persistentDataPath + "/UICaptures")) Directory.CreateDirectory(Application.persistentDataPath + "/UICaptures");
      // hh is a 12-hour field, so tt (AM/PM) keeps morning and evening names apart. Two captures
      // in the same second get the same name.
      lastSavedScreenShot = Application.persistentDataPath + "/UICaptures" + "/capture_" + string.Format("{0:yyyy-MM-dd_hh-mm-ss-tt}", DateTime.Now) + ".png";
      File.Create(lastSavedScreenShot).Close();
      File.WriteAllBytes(lastSavedScreenShot, image.EncodeToPNG());
      DestroyImmediate(image);
      CaptureFinished.SafeInvoke();
    }
    Destroy(cameras[cameras.Count - 1].GetComponent<CameraPostRenderCallback>());
  }
}
