/*
 * Drives a full-screen overlay whose CanvasGroup alpha is stepped up to cover the view and stepped
 * down to reveal it, optionally showing a blurred capture of the last rendered frame.
 * CaptureScreen reads the back buffer at end of frame into a temporary texture and either blurs it
 * through Blur or copies it into a RenderTexture, such as the one Awake binds to this object's
 * RawImage. FadeOutCoroutine raises alpha and FadeInCoroutine lowers it, then hides the group and
 * asks the resource release service to unload. A cross-fade chains the two with a callback in
 * between.
 */
using System;
using System.Collections;
using Game.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace GameUI
{
	[RequireComponent(typeof(CanvasGroup))]
	public class FadeInOutController : PostEffectsBase
	{
		#region BlurType
		/// <summary>
		/// Selects the shader pass pair Blur runs per iteration: StandardGauss uses passes 1 and 2,
		/// SgxGauss passes 3 and 4.
		/// </summary>
		public enum BlurType
		{
			StandardGauss = 0,
			SgxGauss = 1,
		}
		#endregion

		public CanvasGroup canvasGroup;
		/// <summary>
		/// Invoked by StartFadeIn, StartFadeOut and StartCrossFade before their coroutine starts.
		/// </summary>
		public Action onFXStarted;

		/// <summary>
		/// onFXMiddle is replaced by every StartCrossFade call and runs while the screen is
		/// covered; onFXEnded runs only after a cross-fade's reveal.
		/// </summary>
		public Action onFXMiddle;
		public Action onFXEnded;

		/// <summary>
		/// Power-of-two shrink for the Awake render texture and the blur buffers: 1 halves each
		/// side, 2 quarters it.
		/// </summary>
		[Range(0.0f, 2.0f)]
		public int downsample = 1;
		public BlurType blurType = BlurType.StandardGauss;

		[Range(0.0f, 1.0f)]
		public float BlurBrightness = 1f;

		[Range(0.0f, 10.0f)]
		public float blurSize = 3.0f;
		[Range(1, 4)]
		public int blurIterations = 2;

		public Shader blurShader = null;
		private Material blurMaterial;
		
		/// <summary>
		/// Fade durations in seconds; fadeStepTime is the wait between alpha updates.
		/// </summary>
		public float fadeOutTime = 0.2f;
		public float fadeInTime = 0.2f;
		public float fadeStepTime = 0.03f;

		private int _rtUsagesCount;

		private RenderTexture _rt;
		private RawImage _rt_image;

		public void Awake()
		{
			if (_rt == null)
			{
				// Screen size shifted by downsample, e.g. 1920x1080 with downsample 1 gives
				// 960x540; FreezeScreen captures into this texture through the RawImage.
				_rt = new RenderTexture(Screen.width >> downsample, Screen.height >> downsample, 0);
				_rt_image = gameObject.GetComponent<RawImage>();
				_rt_image.texture = _rt;
			}
		}

		public void OnDestroy()
		{
			if (_rt != null)
			{
				Destroy(_rt);
			}
		}

		public IEnumerator CaptureScreen(Action onFinish, RawImage imageToReplace, bool blur = true, bool flipY = false)
		{
			// The texture is passed on through an as-cast, so a texture that is not a
			// RenderTexture arrives as null.
			return CaptureScreen(onFinish, imageToReplace.texture as RenderTexture,blur, flipY);
		}

		public IEnumerator CaptureScreen(Action onFinish, RenderTexture imageToReplace, bool blur = true, bool flipY = false)
		{
			// Waiting for end of frame lets ReadPixels copy the fully rendered frame.
			yield return new WaitForEndOfFrame();

			var backBuffer = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			backBuffer.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			if (flipY)
			{
				// Rows are swapped top to bottom for targets that sample the image upside down.
				for (int y = 0; y < backBuffer.height / 2; y++)
				{
					// For a height of 4 the loop swaps rows 0 and 3, then 1 and 2; with an odd
					// height the middle row stays put.
					int mirrored = backBuffer.height - 1 - y;
					Color[] row = backBuffer.GetPixels(0, y, backBuffer.width, 1);
					backBuffer.SetPixels(0, y, backBuffer.width, 1, backBuffer.GetPixels(0, mirrored, backBuffer.width, 1));
					backBuffer.SetPixels(0, mirrored, backBuffer.width, 1, row);
				}
			}
			// Apply uploads the read and flipped pixels so Blit and Blur sample the new data.
			backBuffer.Apply();

			if (blur)
			{
				Blur(backBuffer, imageToReplace);
			}
			else
			{
				Graphics.Blit(backBuffer, imageToReplace);
			}


			Destroy(backBuffer);
			if (onFinish != null)
			{
				onFinish();
			}
		}

		/// <summary>
		/// Alpha below 0.01 deactivates the group, so an invisible overlay does not stay active.
		/// </summary>
		public void SetAlpha(float alpha)
		{
			canvasGroup.gameObject.SetActive(true);
			canvasGroup.alpha = alpha;
			if (alpha < 0.01f)
			{
				canvasGroup.gameObject.SetActive(false);
			}
		}

		public void StartFadeIn(Action finished)
		{
			if (onFXStarted != null)
			{
				onFXStarted();
			}
			canvasGroup.gameObject.SetActive(true);
			StartCoroutine(FadeInCoroutine(canvasGroup.alpha, finished));
		}

		/// <summary>
		/// Zeroes alpha and hides the image so the capture holds only the scene, then fills the
		/// RawImage's render texture with a blurred copy and shows it opaque with a white tint,
		/// freezing the view.
		/// </summary>
		public IEnumerator FreezeScreen()
		{
			canvasGroup.alpha = 0;

			RawImage image = gameObject.GetComponent<RawImage>();
			image.enabled = false;
			canvasGroup.gameObject.SetActive(true);
			yield return StartCoroutine(CaptureScreen(delegate ()
			{
				image.color = Color.white;

				SetAlpha(1);
				image.enabled = true;

			}, image));

		}

		/// <summary>
		/// With no texture the image is tinted black, so the fade covers the screen with solid
		/// black.
		/// </summary>
		public void StartFadeOut(Action finished)
		{
			RawImage image = gameObject.GetComponent<RawImage>();

			if (image.texture == null)
			{
				image.color = Color.black;
			}
			
			if (onFXStarted != null)
			{
				onFXStarted();
			}
			canvasGroup.gameObject.SetActive(true);
			StartCoroutine(FadeOutCoroutine(canvasGroup.alpha, finished));
		}

		public void StartCrossFade(float fadeoutTime, float fadeinTime, Action onMiddle)
		{
			onFXMiddle = onMiddle;

			canvasGroup.gameObject.SetActive(true);
			if (onFXStarted != null)
			{
				onFXStarted();
			}
			// Stops every coroutine on this component, cancelling any running fade or capture
			// before the cross-fade starts.
			StopAllCoroutines();
			StartCoroutine(CrossFadeCoroutine(fadeoutTime, fadeinTime));
		}

		public void StartCrossFade(Action onMiddle)
		{
			StartCrossFade(fadeOutTime, fadeInTime, onMiddle);
		}

		public override bool CheckResources()
		{
			CheckSupport(false);

			blurMaterial = CheckShaderAndCreateMaterial(blurShader, blurMaterial);

			if (!isSupported)
			{
				ReportAutoDisable();
			}
			return isSupported;
		}

		public void Blur(Texture2D sourceTexture, RenderTexture destination)
		{
			// Without shader support the source is copied unblurred.
			if (!CheckResources())
			{
				destination.DiscardContents();
				Graphics.Blit(sourceTexture, destination);
			}
			else
			{
				// Blits change the active render target, so the previous one is restored at the
				// end.
				RenderTexture prevActive = RenderTexture.active;

				// Scales the blur radius to the smaller buffer: downsample 1 gives 0.5, so
				// blurSize 3 becomes an offset of 1.5.
				float widthMod = 1.0f / (1.0f * (1 << downsample));

				blurMaterial.SetVector("_Parameter", new Vector4(blurSize * widthMod, -blurSize * widthMod, 0.0f, 0.0f));
				sourceTexture.filterMode = FilterMode.Bilinear;

				int rtW = sourceTexture.width >> downsample;
				int rtH = sourceTexture.height >> downsample;

				// downsample
				RenderTexture rt = RenderTexture.GetTemporary(rtW, rtH, 0, destination.format);
				rt.filterMode = FilterMode.Bilinear;

				blurMaterial.SetFloat("_brightness", BlurBrightness);

				Graphics.Blit(sourceTexture, rt, blurMaterial, 0);

				var passOffs = blurType == BlurType.StandardGauss ? 0 : 2;

				for (int i = 0; i < blurIterations; i++)
				{
					float iterationOffs = (i * 1.0f);
					// Each iteration widens the offset by its index: with the numbers above,
					// iteration 0 uses 1.5 and iteration 1 uses 2.5.
					blurMaterial.SetVector("_Parameter", new Vector4(blurSize * widthMod + iterationOffs, -blurSize * widthMod - iterationOffs, 0.0f, 0.0f));

					// vertical blur
					RenderTexture rt2 = RenderTexture.GetTemporary(rtW, rtH, 0, destination.format);
					rt2.filterMode = FilterMode.Bilinear;
					Graphics.Blit(rt, rt2, blurMaterial, 1 + passOffs);
					// Each intermediate is released as soon as its replacement is written, so only
					// one temporary is held between passes.
					RenderTexture.ReleaseTemporary(rt);
					rt = rt2;

					// horizontal blur
					rt2 = RenderTexture.GetTemporary(rtW, rtH, 0, destination.format);
					rt2.filterMode = FilterMode.Bilinear;
					Graphics.Blit(rt, rt2, blurMaterial, 2 + passOffs);
					RenderTexture.ReleaseTemporary(rt);
					rt = rt2;
				}

				destination.DiscardContents();
				Graphics.Blit(rt, destination);

				RenderTexture.ReleaseTemporary(rt);

				RenderTexture.active = prevActive;
			}
		}

		#region private methods

		private IEnumerator CrossFadeCoroutine(float fadeoutTime, float fadeinTime)
		{

			canvasGroup.gameObject.SetActive(true);
			// Last sibling draws above the other UI under the same parent.
			canvasGroup.gameObject.transform.SetAsLastSibling();

			// Covers from the current alpha, runs onFXMiddle, then reveals starting from fully
			// opaque.
			yield return StartCoroutine(FadeOutCoroutine(canvasGroup.alpha, null, fadeoutTime));

			if (onFXMiddle != null)
			{
				onFXMiddle();
			}

			yield return StartCoroutine(FadeInCoroutine(1f, null, fadeinTime));

			if (onFXEnded != null)
			{
				onFXEnded();
			}

			canvasGroup.gameObject.SetActive(false);
		}

		private IEnumerator FadeOutCoroutine(float alpha, Action finished)
		{
			return FadeOutCoroutine(alpha, finished, fadeOutTime);
		}

		private IEnumerator FadeOutCoroutine(float alpha, Action finished, float duration)
		{
			float currentAlpha = alpha;
			// With 0.2 and 0.03 the step is 0.15 and the loop runs seven times, adding 1.05 to the
			// starting alpha; a zero duration skips the loop and calls finished at once.
			float alphaStep = 1.0f / (duration / fadeStepTime);
			float remainTime = duration;
			YieldInstruction period = new WaitForSeconds(fadeStepTime);

			while (remainTime > 0)
			{
				currentAlpha += alphaStep;

				canvasGroup.alpha = currentAlpha;
				remainTime -= fadeStepTime;
				yield return period;
			}

			currentAlpha = 1.0f;

			if (finished != null)
			{
				finished();
			}
		}

		private void Clear()
		{
			canvasGroup.alpha = 0;
			canvasGroup.gameObject.SetActive(false);
		}

		private IEnumerator FadeInCoroutine(float alpha, Action finished)
		{
			return FadeInCoroutine(alpha, finished, fadeInTime);
		}

		private IEnumerator FadeInCoroutine(float alpha, Action finished, float duration)
		{
			float currentAlpha = alpha;
			float alphaStep = 1.0f / (duration / fadeStepTime);
			float remainTime = duration;
			YieldInstruction period = new WaitForSeconds(fadeStepTime);

			while (remainTime > 0)
			{
				// Same stepping as FadeOutCoroutine but subtracting, so from 1 with the defaults
				// the computed alpha ends near -0.05 before Clear sets zero.
				currentAlpha -= alphaStep;

				canvasGroup.alpha = currentAlpha;
				remainTime -= fadeStepTime;
				yield return period;
			}
			Clear();

			if (finished != null)
			{
				finished();
			}

			// Unload runs after every completed reveal, including the end of a cross-fade, and
			// after finished.
			ApplicationContext.ResourceReleaseService.Unload();
		}

		#endregion // private methods 
	}
}
