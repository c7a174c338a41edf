/*
 * Renders the camera into an offscreen texture, then blurs that image through a chain of passes
 * and blits the image with the blurred result back to the camera's original target. SetLOD runs on
 * Start, on re-enable and on QualityChangedMail. It rebuilds the offscreen texture and sets the
 * global OUT_IS_RT and OUT_IS_SCREEN shader keywords. OnPreRender checks the texture's size,
 * rebuilds it if needed and redirects the camera into it; OnPostRender runs the blur chain,
 * restores the saved target and composites. SetLOD must set _currentProperties before the render
 * callbacks run, because both callbacks dereference it.
 */
using System;

using UnityEngine;

using Game.Core;

namespace Game.PostEffects
{
	using LOD;
	using Mail;
	using ZENRIVAN.NativeServices;

	[AddComponentMenu("Game/Post Effects/Bloom")]
	public class Bloom : MonoBehaviour, IMailSubscriber <QualityChangedMail>
	{
		/// <summary>
		/// Holds the camera target captured in OnPreRender, where null means the screen.
		/// OnPostRender restores it and blits to it.
		/// </summary>
		private RenderTexture	_savedTarget	= null;
		private UnityEngine.Camera			_camera			= null;
		private int 			_width			= 0;
		private int 			_height			= 0;
		/// <summary>
		/// Offscreen colour target the camera draws into while bloom is enabled. This class owns
		/// it, and it is destroyed at the start of every SetLOD and on destroy.
		/// </summary>
		private RenderTexture 	_mainPassTexture= null;
		private Material		_bloomMaterial	= null;
		BloomProperties			_currentProperties;

		private bool _isSubscribedToQualityManager = false;
		private bool _isStarted = false;

		/// <summary>
		/// Raised at the start of every OnPostRender, before the bloom work and even when bloom is
		/// disabled.
		/// </summary>
		public	event	Action	onPostRender;

		public	void	MailReceived(QualityChangedMail mail)
		{
			// Only bloom settings are acted on; mail carrying another properties type is ignored.
			BloomProperties	_props = mail.props as BloomProperties;
			if (_props != null)
				SetLOD(_props, CommonQuality.currentRenderedWidth, CommonQuality.currentRenderedHeight);
		}

		private void Start()
		{
			MailMessenger.Subscribe<QualityChangedMail>(this);
			Activate();
			_isStarted = true;
		}

		void OnDestroy()
		{
			MailMessenger.Unsubscribe<QualityChangedMail>(this);

			if (_bloomMaterial)
				GameObject.Destroy(_bloomMaterial);
			if (_mainPassTexture != null)
				GameObject.Destroy(_mainPassTexture);

			// The keyword is global, so it is switched off here rather than left set after this
			// component is gone.
			Shader.DisableKeyword("OUT_IS_RT");

			_camera = null;
		}

		private void OnEnable() 
		{
			// Г'ронинг пагинейшн. При выключении объекта Start не вызывался. При включении крашилось при вызове Activate
			if (_isStarted)
			{
				Activate();
			}
		}

		private void OnDisable ()
		{
			Deactivate();
		}

		private void Activate()
		{				
			// The camera is fetched again on each activation; SetLOD needs it when bloom is
			// disabled.
			_camera = this.GetComponent <UnityEngine.Camera>();
			SetLOD( ApplicationContext.QualityService.GetQualityProperties<BloomProperties>(), CommonQuality.currentRenderedWidth, CommonQuality.currentRenderedHeight );
		}

		private void Deactivate()
		{}

		private void SetLOD(BloomProperties props, int width, int height)
		{
			_currentProperties = props;
			// The previous offscreen texture is destroyed first, so every call rebuilds it, even
			// when the size has not changed.
			if (_mainPassTexture != null)
				GameObject.Destroy(_mainPassTexture);
			
			bool enabled = _currentProperties.enabled;
			if (enabled)
			{
				Shader.EnableKeyword("OUT_IS_RT");
				Shader.DisableKeyword("OUT_IS_SCREEN");
				SetupBloomMaterial();

				int	_aa	= ApplicationContext.QualityService.GetQualityProperties<CommonQualityProperties>().AntiAliasing;
				// Uses a 24-bit depth buffer so the scene can depth-test while rendering
				// offscreen. The anti-aliasing level comes from the common quality settings and is
				// applied only when it is above zero.
				_mainPassTexture = new RenderTexture( width, height, 24, RenderTextureFormat.ARGB32 );
				if (_aa > 0)
					_mainPassTexture.antiAliasing = _aa;
				_mainPassTexture.filterMode = FilterMode.Bilinear;
			}
			else
			{
				// With bloom disabled, the camera draws straight to the screen again.
				_camera.targetTexture = null;
				Shader.EnableKeyword("OUT_IS_SCREEN");
				Shader.DisableKeyword("OUT_IS_RT");
			}
		}

		void SetupBloomMaterial()
		{
			if (_bloomMaterial != null)
			{
				// The existing material is reused when it already uses the requested shader;
				// otherwise it is destroyed and replaced.
				if (_bloomMaterial.shader == Shader.Find(_currentProperties.bloomShader))
					return;
				else
					GameObject.Destroy(_bloomMaterial);
			}

			_bloomMaterial = new Material( Shader.Find(_currentProperties.bloomShader) );
			// DontSave keeps the runtime material out of the saved scene and away from
			// unused-asset unloading, so it is destroyed explicitly in OnDestroy.
			_bloomMaterial.hideFlags = HideFlags.DontSave;
		}

		void OnPreRender()
		{
			if (!_currentProperties.enabled)
				return;

			// Size checks run only while the core game UI exists. Otherwise the saved target is
			// cleared, so the final composite goes to the screen.
			if (MenuContext.CoreGameUI != null)
			{
				_savedTarget = _camera.targetTexture;

				if (_savedTarget != null)
				{
					// When the camera renders into another texture, bloom matches that texture's
					// size. For example, a 1024x512 target with a 1920x1080 main pass triggers a
					// rebuild at 1024x512.
					if (_mainPassTexture.width != _savedTarget.width || _mainPassTexture.height != _savedTarget.height)
						SetLOD(_currentProperties, _savedTarget.width, _savedTarget.height);
				}
				else if (!PlatformManagement.CurrentDevice.InMultiWindowMode)
				{
					// When rendering to the screen outside multi-window mode, the texture follows
					// the current rendered resolution.
					if (_mainPassTexture.width != CommonQuality.currentRenderedWidth || _mainPassTexture.height != CommonQuality.currentRenderedHeight)
						SetLOD(_currentProperties, CommonQuality.currentRenderedWidth, CommonQuality.currentRenderedHeight);
				}
			}
			else
				_savedTarget = null;

			// ckr: Workaround for multiwindow. Mega bug from unity. Unity not support transitions between multiwindow states
			// dev: На бладе размер рендер таргета неравен Screen.width/height в противоположность всем другим платформам
			if (PlatformManagement.CurrentDevice.InMultiWindowMode && _savedTarget == null)
			{
				// In multi-window mode with no saved target, this resolution check runs even when
				// the core game UI is absent.
				if (_mainPassTexture.width != CommonQuality.currentRenderedWidth || _mainPassTexture.height != CommonQuality.currentRenderedHeight)
					SetLOD(_currentProperties, CommonQuality.currentRenderedWidth, CommonQuality.currentRenderedHeight);
			}

			// The redirect happens after any rebuild, so the camera draws into the current
			// offscreen texture.
			_camera.targetTexture = _mainPassTexture;
		}

		/// <summary>
		/// Runs blur pass index over src into a temporary texture sized by that pass's shift counts
		/// and returns it. An index past the end of the list returns src unchanged.
		/// </summary>
		RenderTexture Blur( RenderTexture src, int index )
		{
            if (_currentProperties.blurSettings.Count <= index)
            {
                return src;
            }

			BlurSettings	settings = _currentProperties.blurSettings[index];
			// _Parameters packs blur size, low intensity, threshold and intensity. Passes after
			// the first replace y with bloomMultiplier.
			Vector4 _param = new Vector4( settings.blurSize, _currentProperties.lowIntensity, _currentProperties.threshhold, _currentProperties.intensity );

			if (index != 0)
				_param.y = _currentProperties.bloomMultiplier;

			_bloomMaterial.SetVector("_Parameters", _param);

			// The main pass texture is sized from the rendered resolution rather than its own
			// width. For example, a 1280-wide render with blurHorizDownScale 2 gives 320.
			int	_horzDownScale	= src == _mainPassTexture ? CommonQuality.currentRenderedWidth : src.width;
			// ckr: Orientation
			_horzDownScale >>= settings.blurHorizDownScale;

			int	_vertDownScale	= src == _mainPassTexture ? CommonQuality.currentRenderedHeight : src.height;
			// ckr: Orientation
			_vertDownScale >>= settings.blurVertDownScale;

			// RGB565 has no alpha channel, and no depth buffer is requested for blur targets.
			RenderTexture	result = RenderTexture.GetTemporary(_horzDownScale, _vertDownScale, 0, RenderTextureFormat.RGB565);
			
			src.filterMode = FilterMode.Bilinear;
			Graphics.Blit( src, result, _bloomMaterial, settings.finalBlitPass );
			
			// The previous step's temporary is released once it has been consumed. The camera's
			// target, which is the first source, is not released here.
			if (src != _camera.targetTexture) 
				RenderTexture.ReleaseTemporary( src );
			
			return result;
		}

		void OnPostRender()
		{
			if (onPostRender != null)
				onPostRender();

			if (!_currentProperties.enabled)
				return;

			RenderTexture blurTexture = null;	
			// Each pass's output feeds the next, starting from the camera's target, and the last
			// output is bound as _Bloom for the composite pass.
			blurTexture = Blur( _camera.targetTexture, 0 );
			for (int i = 1; i < _currentProperties.blurSettings.Count; ++i)
			{
				blurTexture = Blur( blurTexture, i );
			}

			_bloomMaterial.SetTexture("_Bloom", blurTexture);

			// Restores the target saved in OnPreRender before compositing.
			if (_mainPassTexture == _camera.targetTexture) 
				_camera.targetTexture = _savedTarget;

			RenderTexture.active = _savedTarget;
			// With a null saved target, the composite of the main pass and _Bloom goes to the
			// screen.
			Graphics.Blit( _mainPassTexture, _savedTarget, _bloomMaterial, _currentProperties.bloomPassIndex );
			// The last blur temporary is released only after the composite blit has read it.
			RenderTexture.ReleaseTemporary(blurTexture);
		}

	}

}
