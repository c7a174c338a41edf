/*
 * Drives a secondary camera that renders shadow receivers with a replacement shader into a
 * low-resolution screen shadow map. It can blur the map through a chain of preallocated pass
 * textures and publishes the result as the global _ScreenShadowTexture. Apply runs from Awake and
 * on QualityChangedMail and rebuilds the shadow map, pass textures, blur material and random
 * rotation texture. ShadowsParamsUpdated mail supplies the world camera, whose transform and
 * projection the shadow camera copies. In realtime mode the shadow camera renders by itself and a
 * CameraPostRenderCallback runs the blur; otherwise Render renders and blurs on demand. Apply must
 * set _props before SetRealtime, LateUpdate or Render run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.LOD;
using Game.Core;
using Game.PostEffects;
using ZENRIVAN.NativeServices;
using Game.Mail;

namespace Game.PostEffects
{
	[AddComponentMenu("Game/Post Effects/ShadowsBlur")]
	public class ShadowsBlur : MonoBehaviour, IMailSubscriber<QualityChangedMail>, IMailSubscriber<ShadowsParamsUpdated>
	{
		/// <summary>
		/// Camera that renders the shadow receivers. Apply configures it, and Clear destroys its
		/// whole GameObject.
		/// </summary>
		public	UnityEngine.Camera		ScreenShadowsCamera;
		public	Shader		ShadowReceiverShader;

		/// <summary>
		/// When true, the shadow camera stays active and is blurred from its post-render callback.
		/// When false, Render drives it manually.
		/// </summary>
		bool			_isRealtime		= true;

		private UnityEngine.Camera					_worldCamera	= null;
		private ShadowsProperties		_props			= null;
		private RenderTexture 			_shadowmap		= null;
		private Texture2D				_pcfFilterTexture = null;
		private RenderTexture			_result;
		private Material				_blurMaterial = null;

		/// <summary>
		/// Holds one temporary per blur setting, created in Apply and reused every frame by Blur at
		/// the same index.
		/// </summary>
		private List<RenderTexture>		_passTextures	= new List<RenderTexture>();

		public	void	MailReceived(QualityChangedMail mail)
		{
			ShadowsProperties	_props = mail.props as ShadowsProperties;
			if (_props != null)
				Apply(_props, CommonQuality.currentRenderedWidth, CommonQuality.currentRenderedHeight );
		}

		public	void	MailReceived(ShadowsParamsUpdated mail)
		{
			// Only camera updates that carry a non-null camera change the world camera.
			if (mail.param == ShadowsParamsUpdated.ParamUpdated.CameraUpdated && mail.cam != null)
				SetWorldCamera(mail.cam);
		}

		public	void	SetRealtime(bool real)
		{
			_isRealtime = real;

			// With shadows disabled, neither the camera's active state nor its callback is
			// changed.
			if (!_props.enabled)
				return;

			CameraPostRenderCallback pc = ScreenShadowsCamera.GetComponent<CameraPostRenderCallback>();
			// The callback component is added on first use and reused afterwards.
			if (pc == null)
				pc = ScreenShadowsCamera.gameObject.AddComponent<CameraPostRenderCallback>();
			// In manual mode the camera is deactivated so Unity does not render it automatically,
			// and Render calls Camera.Render explicitly.
			ScreenShadowsCamera.gameObject.SetActive(real);
			if (_isRealtime)
				pc.OnCameraPostRender = OnScreenShadowsCameraPostRender;
			else
				pc.OnCameraPostRender = null;
		}

		public	bool	GetRealtime()
		{
			return	_isRealtime;
		}

		void LateUpdate()
		{
			// Skipped in manual mode, because Render copies the same transform and projection
			// itself.
			if (!_isRealtime || _worldCamera == null)
				return;

			if (_props.enabled && ShadowsQuality.IsSupported())
			{
				if (_worldCamera != null && ScreenShadowsCamera != null)
				{
					ScreenShadowsCamera.transform.position		= _worldCamera.transform.position;
					ScreenShadowsCamera.transform.rotation		= _worldCamera.transform.rotation;
				}
				// Matching clip planes, field of view and aspect keeps the shadow map's pixels
				// aligned with the world camera's view.
				ScreenShadowsCamera.nearClipPlane	= _worldCamera.nearClipPlane;	
				ScreenShadowsCamera.farClipPlane	= _worldCamera.farClipPlane;
				ScreenShadowsCamera.fieldOfView		= _worldCamera.fieldOfView;
				ScreenShadowsCamera.aspect			= _worldCamera.aspect;
			}
		}

		/// <summary>
		/// Manual render path. It syncs the shadow camera, and when not in realtime mode it resizes
		/// the shadow map on a size mismatch, then renders and blurs immediately.
		/// </summary>
		public void Render()
		{
			if (_props.enabled && ShadowsQuality.IsSupported())
			{
				if (_worldCamera != null && ScreenShadowsCamera != null)
				{
					ScreenShadowsCamera.transform.position		= _worldCamera.transform.position;
					ScreenShadowsCamera.transform.rotation		= _worldCamera.transform.rotation;
				}
				ScreenShadowsCamera.nearClipPlane	= _worldCamera.nearClipPlane;	
				ScreenShadowsCamera.farClipPlane	= _worldCamera.farClipPlane;
				ScreenShadowsCamera.fieldOfView		= _worldCamera.fieldOfView;
				ScreenShadowsCamera.aspect			= _worldCamera.aspect;

				if (!_isRealtime)
				{
					if (MenuContext.CoreGameUI != null)
					{						
						if (_worldCamera.targetTexture != null)
						{
							// A size mismatch with the world camera's texture rebuilds everything
							// at that texture's size.
							if (_worldCamera.targetTexture.width != ScreenShadowsCamera.targetTexture.width || _worldCamera.targetTexture.height != ScreenShadowsCamera.targetTexture.height)
								Apply(_props, _worldCamera.targetTexture.width, _worldCamera.targetTexture.height);
						}
						else
						{
							// Without a world-camera texture, the check compares against the
							// current rendered resolution instead.
							if (ScreenShadowsCamera.targetTexture.width != CommonQuality.currentRenderedWidth || ScreenShadowsCamera.targetTexture.height != CommonQuality.currentRenderedHeight)
								Apply(_props, CommonQuality.currentRenderedWidth, CommonQuality.currentRenderedHeight);
						}
					}

					ScreenShadowsCamera.Render();
					OnScreenShadowsCameraPostRender();
				}
			}
		}

		/// <summary>
		/// Rebuilds GPU resources for the given properties. Width and height size only the shadow
		/// map, while the pass textures are sized from the rendered resolution.
		/// </summary>
		public void Apply(ShadowsProperties props, int width, int height)
		{
			_props = props;

			if (_shadowmap != null)
				GameObject.Destroy(_shadowmap);

			if (_props.blurEnabled && ShadowsQuality.IsSupported())
				SetupBloomMaterial();

			ScreenShadowsCamera.SetReplacementShader(ShadowReceiverShader, "RenderType");
			ScreenShadowsCamera.clearFlags = CameraClearFlags.SolidColor;
			ScreenShadowsCamera.backgroundColor = Color.white;
			ScreenShadowsCamera.depth = -1; // Необходимо для того, чтобы камера рендерила тень первая до камеры личного героя.

			// Created once and kept across calls: a 64x64 texture of random unit vectors, with
			// sine in red and cosine in green. It repeats and is bound globally as
			// _pcfFilterTexture.
			if (_pcfFilterTexture == null)
			{
				_pcfFilterTexture = new Texture2D(64, 64, TextureFormat.ARGB32, false);
				_pcfFilterTexture.filterMode = FilterMode.Bilinear;
				_pcfFilterTexture.wrapMode = TextureWrapMode.Repeat;

				for (int x = 0; x < 64; x++)
				{
					for (int y = 0; y < 64; y++)
					{
						float angle = UnityEngine.Random.Range(0.0f, Mathf.PI * 4.0f);
						_pcfFilterTexture.SetPixel(x, y, new Color(Mathf.Sin(angle), Mathf.Cos(angle), 0.0f, 0.0f));
					}
				}
				_pcfFilterTexture.Apply();
				Shader.SetGlobalTexture("_pcfFilterTexture", _pcfFilterTexture);
			}

			// Pass textures from the previous call are destroyed before new ones are requested.
			_passTextures.ForEach(dest => GameObject.Destroy(dest));
			_passTextures.Clear();
			
			// The shift equals MaxTextureDownscale minus screenShadowSize. For example, if that
			// difference is 2, a 1920x1080 render gives 480x270.
			int _horzDownScale	= CommonQuality.currentRenderedWidth >> (CommonQualityProperties.MaxTextureDownscale-props.screenShadowSize);
			int _vertDownScale	= CommonQuality.currentRenderedHeight >> (CommonQualityProperties.MaxTextureDownscale-props.screenShadowSize);

			SetWorldCamera(_worldCamera);
			if (_props.blurEnabled)
			{
				for (int i = 0; i < _props.blurSettings.Count; ++i)
				{
					RenderTexture	tex			= null;
					// Shifts accumulate across passes, so each pass is no larger than the one
					// before. With shifts of 1 and then 1, 480x270 becomes 240x135 and then
					// 120x67.
					_horzDownScale >>= _props.blurSettings[i].blurHorizDownScale;
					_vertDownScale >>= _props.blurSettings[i].blurVertDownScale;

					tex = RenderTexture.GetTemporary(_horzDownScale, _vertDownScale, 0, RenderTextureFormat.RGB565);
					
					_passTextures.Add(tex);
				}
			}
			// The shadow map is created when either blur or shadows are enabled. It uses the same
			// shift applied to width and height, plus a 16-bit depth buffer.
			if (_props.blurEnabled || _props.enabled)
			{
				
				int 	screenDownScale = CommonQualityProperties.MaxTextureDownscale - _props.screenShadowSize;
				int		_hor			= width >> screenDownScale;
				int		_vert			= height >> screenDownScale;
				
				_shadowmap = new RenderTexture( _hor, _vert, 16, RenderTextureFormat.RGB565 );
				// Anti-aliasing is read from the quality service's current properties, not from
				// the props argument.
				int	aa = ApplicationContext.QualityService.GetQualityProperties<ShadowsProperties>().shadowsAntialiasing;
				if (aa > 0)
					_shadowmap.antiAliasing = aa;
				_shadowmap.filterMode = FilterMode.Bilinear;
				ScreenShadowsCamera.targetTexture = _shadowmap;
			}
			else if (!_props.enabled)
				ScreenShadowsCamera.targetTexture = null;

			// SetRealtime then reapplies the realtime choice, which can deactivate the camera
			// again and rebinds the post-render callback.
			ScreenShadowsCamera.gameObject.SetActive(_props.enabled);
			SetRealtime(_isRealtime);
		}

		void CheckTargetTexture()
		{
			// Does nothing without a world camera; otherwise it puts the shadow map back on the
			// shadow camera and copies the world aspect.
			if (_worldCamera == null)
				return;

			ScreenShadowsCamera.targetTexture = _shadowmap;
			ScreenShadowsCamera.aspect = _worldCamera.aspect;
		}

		public void SetWorldCamera( UnityEngine.Camera cam )
		{
			_worldCamera = cam;
			if (_worldCamera == null)
				return;
		}
		
		private void Clear()
		{
			// Destroys the objects created here, including the shadow camera's GameObject.
			if (ScreenShadowsCamera != null)
			{
				Destroy(ScreenShadowsCamera.gameObject);
				ScreenShadowsCamera = null;
			}
			
			if (_pcfFilterTexture != null)
				GameObject.Destroy(_pcfFilterTexture);
			
			if (_blurMaterial != null)
				GameObject.Destroy(_blurMaterial);

			if (_passTextures != null)
			{
				_passTextures.ForEach(dest => { if (dest != null) GameObject.Destroy(dest); });
				_passTextures.Clear();
			}
		}

		void OnDestroy()
		{
			Clear();
			
			MailMessenger.Unsubscribe<QualityChangedMail>(this);
			MailMessenger.Unsubscribe<ShadowsParamsUpdated>(this);
		}

		protected virtual void Awake()
		{
			MailMessenger.Subscribe<QualityChangedMail>(this);
			MailMessenger.Subscribe<ShadowsParamsUpdated>(this);

			// Apply runs right after subscribing, so _props is set before the first LateUpdate or
			// Render.
			Apply( ApplicationContext.QualityService.GetQualityProperties<ShadowsProperties>(), CommonQuality.currentRenderedWidth, CommonQuality.currentRenderedHeight );
		}

		void SetupBloomMaterial()
		{
			if (_blurMaterial != null)
			{
				// Materials are compared by shader name, so an existing material with a matching
				// name is kept.
				if (_blurMaterial.shader.name == _props.blurShader)
					return;
				else
					GameObject.Destroy(_blurMaterial);
			}
			
			_blurMaterial = new Material( Shader.Find(_props.blurShader) );
			_blurMaterial.hideFlags = HideFlags.DontSave;
		}

		void OnScreenShadowsCameraPostRender()
		{
			if (_worldCamera == null || _shadowmap == null)
				return;
			
			// Without blur, or without shadow support, the raw shadow map is published directly.
			if (!_props.blurEnabled || !ShadowsQuality.IsSupported())
			{
				Shader.SetGlobalTexture("_ScreenShadowTexture", _shadowmap);
				return;
			}
			
			// Each Blit changes the active render target, so the current one is saved here and
			// restored at the end.
			RenderTexture currentTarget = RenderTexture.active;
			
			// The unblurred map stays available as _ScreenShadowOrig alongside the blurred
			// _ScreenShadowTexture.
			Shader.SetGlobalTexture("_ScreenShadowOrig", _shadowmap);
			_result = Blur( _shadowmap, 0 );
			for (int i = 1; i < _props.blurSettings.Count; ++i)
			{
				_result = Blur( _result, i );
			}
			_result.filterMode	= FilterMode.Bilinear;
			Shader.SetGlobalTexture("_ScreenShadowTexture", _result);
			RenderTexture.active = currentTarget;
		}

		void OnWorldCameraPostRender()
		{
			_result = null;
		}
		
		/// <summary>
		/// Blurs src into the preallocated pass texture for index and returns it; an index past the
		/// end of the list returns src.
		/// </summary>
		RenderTexture Blur( RenderTexture src, int index )
		{
            if (_props.blurSettings.Count <= index)
            {
                return src;
            }

			BlurSettings	settings = _props.blurSettings[index];
			// Only the blur size is passed; the other components are zero.
			Vector4 _param = new Vector4( settings.blurSize, 0.0f, 0.0f, 0.0f );
			
			_blurMaterial.SetVector("_Parameters", _param);
			RenderTexture result = _passTextures[index];
			// DiscardContents marks the pass texture's previous contents as unneeded before the
			// blit overwrites them.
			result.DiscardContents();
			src.filterMode = FilterMode.Bilinear;
			Graphics.Blit( src, result, _blurMaterial, settings.finalBlitPass );
			
			return result;
		}
	}

}
