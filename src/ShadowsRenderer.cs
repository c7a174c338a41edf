/*
 * Renders cascaded shadow maps with one camera per cascade and publishes their textures, matrices,
 * bias and keywords as shader globals. Apply turns ShadowsProperties into camera setup, render
 * textures, keywords and a new CascadeSelector; it runs in Awake, on quality mail, and deferred
 * via _newProps in UpdateCameras. UpdateCameras asks the selector which cascades are due, and
 * SetupUniformShadowProjection fits a light-space projection around points covering each one. In
 * realtime mode this runs in LateUpdate and the active cascade cameras render themselves.
 * Otherwise the world camera's PreRender hook drives it, rendering the cameras explicitly and then
 * blurring.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Game.Core;
using Game.LOD;
using Game.Mail;
using Game.PostEffects;

public class ShadowsRenderer : MonoBehaviour,IMailSubscriber<QualityChangedMail>, IMailSubscriber<ShadowsParamsUpdated>
{
    public Camera WorldCamera;
    public Light ShadowLight;
	/// <summary>
	/// Fraction of the world camera's far clip that shadows cover, e.g. 0.75 with a far plane of
	/// 1000 gives 750; Apply overwrites it from the properties.
	/// </summary>
	public float shadowsDistance = 0.75f;
    /// <summary>
    /// Indexed by cascade count minus one, each entry holds the split fractions for that count in
    /// x, y, z and w. Apply replaces the entry for the current count, so the list needs at least
    /// that many entries.
    /// </summary>
    public List<Vector4> splitPercentage = new List<Vector4>(); 
    /// <summary>
    /// One bias per cascade index, needed for every cascade in use.
    /// </summary>
    public List<Vector4> shadowBias = new List<Vector4>();
    /// <summary>
    /// World distance by which bounding points are copied back against the light direction, so
    /// casters toward the light from the covered volume still land in the map.
    /// </summary>
    public float ShadowShift = 50;
    public float FovReducer = 1.0f;
    public bool useAtlas = false;
    public bool betterUniform = false;
    public float mCosCamLightDirThreshold = 0.9f;
    /// <summary>
    /// Sent to shaders only once, in Awake.
    /// </summary>
    public float ShadowDepth = 0.9f;

    /// <summary>
    /// Replacement shader for each cascade camera, by index; needs at least as many entries as
    /// cascades.
    /// </summary>
    public List<Shader> Shaders = new List<Shader>();
    private readonly float[] _splits =  new float[4];
    /// <summary>
    /// Filled by the cascade selector with the cascades due this frame.
    /// </summary>
    private readonly List<CascadeSettings> _cascadesForRender = new List<CascadeSettings>(8);

    private ShadowsProperties _props;
    /// <summary>
    /// Starts true, so SetTexQuality picks the Depth format until SetExpDepth(false) allows RHalf.
    /// </summary>
    private bool _forceExpDepth = true;
    /// <summary>
    /// One camera per cascade, with the index matching the zero-based cascade number; needs at
    /// least as many entries as the largest cascade count.
    /// </summary>
    [SerializeField]
    private List<Camera> _Cameras = new List<Camera>();
    /// <summary>
    /// Holds one shared texture in atlas mode, otherwise one per cascade; entry 0 supplies the
    /// format and width read elsewhere.
    /// </summary>
    private List<RenderTexture> _RenderTextures = new List<RenderTexture>();
    private List<Vector3> _BBoxVertices = new List<Vector3>();
    /// <summary>
    /// Shader property names are built in Apply so per-frame calls build no strings.
    /// </summary>
    private List<string> _cascadesParamsCached = new List<string>();
    private List<string> _biasParamsCached = new List<string>();

    private ShadowsBlur _shBlur;
    /// <summary>
    /// Properties waiting to be applied at the start of the next UpdateCameras; null when nothing
    /// is pending.
    /// </summary>
    private ShadowsProperties _newProps;
    private bool _isRealtime = true;
    private CascadeSelector _cascadeSelector;
    private readonly List<CascadeSettings> _cascadeSettings = new List<CascadeSettings>();
    /// <summary>
    /// Viewport rectangles per cascade count as (width, height, x, y) in atlas UV space; four
    /// cascades take a quarter each.
    /// </summary>
    private Dictionary<int, List<Vector4>> cascadesAtlasSettings = new Dictionary<int, List<Vector4>>
    {
        {1,new List<Vector4>{new Vector4(1, 1, 0, 0)}},
        {2,new List<Vector4>{new Vector4(0.5f, 1, 0, 0f), new Vector4(.5f, 1, 0.5f, 0)}},
        {3,new List<Vector4>{new Vector4(.5f, 1, 0, 0), new Vector4(.5f, .5f, .5f, 0), new Vector4(.5f, .5f, .5f, .5f)}},
        {4,new List<Vector4>{new Vector4(.5f, .5f, 0, 0), new Vector4(.5f, .5f, 0, .5f), new Vector4(.5f, .5f, .5f, 0), new Vector4(.5f, .5f, .5f, .5f)}}
    };

    protected void Awake()
    {
        // Apply runs before the mail subscriptions, using the quality service's current shadow
        // properties and the cameras and shaders set in the inspector.
        Apply(ApplicationContext.QualityService.GetQualityProperties<ShadowsProperties>());
        // Leaves PCF enabled after Apply, whatever pcfValue was given to SetPCFValue there.
        SetPCF(true);

        // A camera mailed later replaces this fallback; only mailed cameras get the PreRender
        // hook.
        if (WorldCamera == null)
            WorldCamera = Camera.main;

        // Keeps the renderer across scene loads; OnDestroy undoes the subscriptions made next.
        DontDestroyOnLoad(gameObject);
        MailMessenger.Subscribe<ShadowsParamsUpdated>(this);
        MailMessenger.Subscribe<QualityChangedMail>(this);
        // RenderShadow calls Render on this in non-realtime mode, so a ShadowsBlur must be in the
        // scene when Awake runs.
        _shBlur = FindObjectOfType<ShadowsBlur>();

        Shader.SetGlobalFloat("ShadowDepth", ShadowDepth);
    }

    public void OnDestroy()
    {
        // Points the shader globals at white textures and the fallback keyword, so nothing still
        // references the render textures destroyed below.
        Shader.SetGlobalTexture("_ShadowMap1", Texture2D.whiteTexture);
        Shader.SetGlobalTexture("_ShadowMap2", Texture2D.whiteTexture);
        Shader.SetGlobalTexture("_ShadowMap3", Texture2D.whiteTexture);
        Shader.SetGlobalTexture("_ShadowMap4", Texture2D.whiteTexture);
        Shader.DisableKeyword("CUSTOM_SHADOWS_SCREEN");
        Shader.EnableKeyword("NO_CUSTOM_SHADOWS");

        MailMessenger.Unsubscribe<ShadowsParamsUpdated>(this);
        MailMessenger.Unsubscribe<QualityChangedMail>(this);
        if (_RenderTextures != null)
        {
            _RenderTextures.ForEach(rt => Destroy(rt));
            _RenderTextures.Clear();
        }
    }

	public void MailReceived(ShadowsParamsUpdated mail)
	{
	    switch (mail.param)
	    {
	        case ShadowsParamsUpdated.ParamUpdated.CameraUpdated:
	            // A non-null camera must carry a ShadowCamera, whose PreRender hook is then set to
	            // RenderShadow for non-realtime rendering.
	            WorldCamera = mail.cam;
	            if (WorldCamera != null)
	                WorldCamera.GetComponent<ShadowCamera>().PreRender = RenderShadow;
                break;
            case ShadowsParamsUpdated.ParamUpdated.LightUpdated:
                ShadowLight = mail.light;
                break;
	    }

	    // Requeues the current properties, so the next UpdateCameras re-applies them for the new
	    // camera or light.
	    _newProps = _props;
        MailMessenger.MarkMessageAsRead(mail);
        // The selector stays null until Apply has run with shadows enabled and supported.
        if (_cascadeSelector != null)
        {
               _cascadeSelector.Reset();
        }

	}

    public void MailReceived(QualityChangedMail mail)
    {
           // Non-shadow quality mail is ignored. Because _newProps is left set, the properties are
           // applied now and again on the next UpdateCameras.
           ShadowsProperties shadowsProperties =  mail.props as ShadowsProperties;
        if (shadowsProperties != null)
        {
            _newProps = shadowsProperties;
            Apply(_newProps);
        }
    }
    /// <summary>
    /// Releases this instance.
    /// </summary>
    public void Release()
    {
        // Destroying the object triggers OnDestroy, which resets the shader globals and
        // unsubscribes.
        Destroy(gameObject);
    }
    /// <summary>
    /// Sets the PCF level.
    /// </summary>
    /// <param name="pcfValue">Value.</param>
    public void SetPCFValue(float pcfValue)
	{
        // Texel size is the PCF value over the first texture's width, e.g. 1.5 over 2048 gives
        // about 0.00073. At least one shadow texture must exist, and in atlas mode the width is
        // twice the cascade size.
        Shader.SetGlobalFloat("_ShadowTextureTexelSize", pcfValue / (float)_RenderTextures[0].width);
        // Values under 0.01 switch PCF off, while the texel size above is still set.
        if (pcfValue < 0.01)
        {
            SetPCF(false);
        }
        else
        {
            SetPCF(true);
        }
    }

    public void SetPCF(bool en) {
        // The two keywords are always set to opposite states.
        if (en)
        {
            Shader.EnableKeyword("PCF_ENABLED");
            Shader.DisableKeyword("PCF_DISABLED");
        }
        else
        {
            Shader.DisableKeyword("PCF_ENABLED");
            Shader.EnableKeyword("PCF_DISABLED");
        }
    }

    /// <summary>
    /// Enable or disable exponential depth
    /// </summary>
   /// <param name="enabled">Value.</param>
	public void SetExpDepth(bool enabled)
	{
		// Destroying the textures first matters: SetTexQuality keeps an existing texture's format,
		// so with the list empty it picks the format again from this flag. New textures are made
		// only if the stored properties have shadows enabled.
		_forceExpDepth = enabled;
		if (_RenderTextures != null)
		{
			_RenderTextures.ForEach(rt => Destroy(rt));
			_RenderTextures.Clear();
		}
		Apply(_props);
	}
    /// <summary>
    /// Sets the shadow texture quality.
    /// </summary>
    /// <param name="q">list of texture size shifts, the size being 1024 &lt;&lt; q </param>
    public void SetTexQuality(List<int> q, int shFormat = -1)
    {
        int RTsize = 0;
        // RHalf is used only when supported and exponential depth is not forced; otherwise Depth
        // is used. The keywords tell shaders which encoding the maps hold.
        RenderTextureFormat RTFormat = RenderTextureFormat.RHalf;

        if (!SystemInfo.SupportsRenderTextureFormat(RTFormat) || _forceExpDepth)
        {
            Shader.DisableKeyword("LINEAR_DEPTH_ON");
            Shader.EnableKeyword("LINEAR_DEPTH_OFF");
            RTFormat = RenderTextureFormat.Depth;
        }
        else
        {
            Shader.EnableKeyword("LINEAR_DEPTH_ON");
            Shader.DisableKeyword("LINEAR_DEPTH_OFF");
        }

        // With no explicit format and textures already present, their format wins over the choice
        // above, though the keywords were already switched. It must be read before those textures
        // are destroyed below.
        if (shFormat == -1 && _RenderTextures.Count > 0)
            RTFormat = _RenderTextures[0].format;

        if (_RenderTextures != null)
        {
            _RenderTextures.ForEach(rt => Destroy(rt));
            _RenderTextures.Clear();
        }
        // Detaches every camera, including unused ones, before the old textures go.
        _Cameras.ForEach(cam => cam.targetTexture = null);

        // An explicit format overrides both the capability check and the existing format.
        if(shFormat >= 0)
            RTFormat = (RenderTextureFormat)shFormat;

        RenderTexture _RenderTexture = null;

        if (useAtlas)
        {
            // Atlas size comes from q[0] alone: q[0] = 1 gives 2048, so the atlas is 4096 by 2048.
            RTsize = 1024 << q[0];
            _RenderTexture = new RenderTexture(RTsize * 2, RTsize, 24, RTFormat);
            _RenderTextures.Add(_RenderTexture);
        }
        int cascades = _props.cascadesCount;
        // Without an atlas each cascade needs its own size entry; too few entries limit the
        // cascades set up here to q.Count.
        if(!useAtlas && q.Count < cascades)
        {
            Debug.LogError("Number of shadow cascades is not set correctly!");
            cascades = q.Count;
        }

        for (int i = 0; i < cascades; i++)
        {
            String textureName = "_ShadowMap" + (i + 1);
            if (useAtlas)
            {
                Shader.SetGlobalTexture(textureName, _RenderTexture);
                _Cameras[i].targetTexture = _RenderTexture;
                // Atlas entries are (width, height, x, y) while Rect takes (x, y, width, height),
                // hence the reordering: with four cascades, cascade 2 gets the rect (0, 0.5, 0.5,
                // 0.5).
                Vector4 cascadeAtlas = cascadesAtlasSettings[_props.cascadesCount][i];
                Shader.SetGlobalVector("cascadeAtlas" + (i + 1), cascadeAtlas);
                _Cameras[i].rect = new Rect(cascadeAtlas.z, cascadeAtlas.w, cascadeAtlas.x, cascadeAtlas.y);
            }
            else
            {
                // q[i] = 0 gives a 1024 square texture, and q[i] = 2 a 4096 one.
                RTsize = 1024 << q[i];
                _RenderTexture = new RenderTexture(RTsize, RTsize, 24, RTFormat);
                Shader.SetGlobalTexture(textureName, _RenderTexture);
                _Cameras[i].targetTexture = _RenderTexture;
                _RenderTextures.Add(_RenderTexture);
                Shader.SetGlobalVector("cascadeAtlas" + (i + 1), new Vector4(1, 1, 0, 0));
                _Cameras[i].rect = new Rect(0, 0, 1, 1);
            }
        }
        // RTsize holds the last cascade's size, or the atlas's per-cascade height, when this is
        // sent. Apply then calls SetPCFValue, which overwrites it from the first texture's width.
        Shader.SetGlobalFloat("_ShadowTextureTexelSize", 1.0f / (float)RTsize);
    }

    public void UpdateBias() // Call while shadowmaps exist only
    {
        for (int i = 0; i < _props.cascadesCount; i++)
        {
            float pixelMultiplier = 1.0f;
            // Formats other than RHalf triple every cascade's bias, e.g. a bias of 0.002 becomes
            // 0.006.
            if (_RenderTextures[0].format != RenderTextureFormat.RHalf)
                pixelMultiplier = 3.0f;

            Shader.SetGlobalVector(_biasParamsCached[i], shadowBias[i] * pixelMultiplier);
        }
    }

    public void RenderShadow()
    {
        // The PreRender hook acts only in non-realtime mode, where the cascade cameras are
        // inactive and must be rendered here before the blur.
        if (_isRealtime) return;
        UpdateCameras();
        _shBlur.Render();
    }

    public void LateUpdate()
    {
        // In realtime mode the active cascade cameras render on their own after this sets their
        // matrices.
        if (!_isRealtime)
            return;

        UpdateCameras();

    }

    private void UpdateCameras()
    {
        // Pending properties are applied first so the cameras and selector match them before any
        // matrices are set.
        if(_newProps != null)
        {
            Apply(_newProps);
            _newProps = null;
        }

        // Skips all work without a camera, a light, or enabled and supported shadows; matrices
        // from earlier frames stay in the globals.
        if (WorldCamera == null || ShadowLight == null || !_props.enabled || !ShadowsQuality.IsSupported())
            return;

        Shader.SetGlobalVector("_WorldCameraPos", WorldCamera.transform.position);
        
        // The selector picks the cascades due at this frame number, fills the list and returns how
        // many it filled; only those get new matrices this frame.
        int toRender = _cascadeSelector.GetCascades(Time.frameCount , _cascadesForRender);

        for (int i = 0; i < toRender; i++)
        {
            // Number is zero-based, while SetupUniformShadowProjection takes a one-based index.
            SetupUniformShadowProjection(_cascadesForRender[i].Number + 1 );
            if (!_isRealtime)
            {
                _Cameras[_cascadesForRender[i].Number].Render();
            }
        }
    }


	private void Apply(ShadowsProperties shProps)
	{
        // Stored even when shadows end up off, so later calls read these properties.
        this._props = shProps;
        if (shProps.enabled && ShadowsQuality.IsSupported())
        {
			// All cameras are switched off first, so those beyond the cascade count stay off.
			int cams = _Cameras.Count;
			for (int i = 0; i < cams; i++)
			{
				Camera cam = _Cameras[i];
				cam.gameObject.SetActive(false);
			}
			for (int i = 0; i < shProps.cascadesCount; i++)
        	{
                _Cameras[i].SetReplacementShader(Shaders[i], "RenderType");
                // A white clear leaves texels with no caster at 1.
                _Cameras[i].clearFlags = CameraClearFlags.SolidColor;
				_Cameras[i].backgroundColor = Color.white;
				// Depths -5 to -2 make the cascade cameras render in index order and before
				// cameras of higher depth.
				_Cameras[i].depth = -5 + i;
				_Cameras[i].gameObject.SetActive(_isRealtime);
			}
            // Runs after the cameras are set up and _props is stored, since SetTexQuality reads
            // both.
            SetTexQuality(shProps.ShadowTexturesSize);
            shadowsDistance = shProps.shadowsDistance;

            // Re-enables this component so LateUpdate runs.
            enabled = true;
			Shader.EnableKeyword("CUSTOM_SHADOWS_SCREEN");
			Shader.DisableKeyword("NO_CUSTOM_SHADOWS");
			Shader.DisableKeyword("ONE_CASCADE");
			Shader.DisableKeyword("TWO_CASCADE");
			Shader.DisableKeyword("THREE_CASCADE");
			Shader.DisableKeyword("FOUR_CASCADE");
			// Exactly one cascade keyword is on for counts 1 to 4; other counts leave all four
			// off.
			if (shProps.cascadesCount == 1)
				Shader.EnableKeyword("ONE_CASCADE");
			else if (shProps.cascadesCount == 2)
				Shader.EnableKeyword("TWO_CASCADE");
			else if (shProps.cascadesCount == 3)
				Shader.EnableKeyword("THREE_CASCADE");
            else if (shProps.cascadesCount == 4)
                Shader.EnableKeyword("FOUR_CASCADE");

            _cascadeSettings.Clear();
            List<CascadeSettings> origSettings = new List<CascadeSettings>();

            // Bounded by both lists, so missing settings give the selector fewer cascades than the
            // count.
            for (int i = 0; i < shProps.ShadowCascadeSettings.Count  && i < _props.cascadesCount; i++)
            {
                origSettings.Add(new CascadeSettings(i, shProps.ShadowCascadeSettings[i]));
            }
            // A new selector each time drops whatever the previous one tracked.
            _cascadeSelector = new CascadeSelector(_props.CascadesPerFrame, origSettings);
            _cascadesParamsCached.Clear();
            _biasParamsCached.Clear();
            for (int i = 0; i < shProps.cascadesCount; i++)
            {
                _cascadesParamsCached.Add("_WorldToShadow" + (i + 1));
                _biasParamsCached.Add("_CustomShadowBias" + (i + 1));
            }

            // Needs the textures created by SetTexQuality above and the bias names just cached.
            UpdateBias();
            SetPCFValue(_props.pcfValue);
			// Writes the current count's split fractions to the slot that
			// SetupUniformShadowProjection reads.
			splitPercentage[_props.cascadesCount - 1] = _props.splitPercentage;
		}
		else
		{
            Shader.SetGlobalTexture("_ShadowMap1", Texture2D.whiteTexture);
            Shader.SetGlobalTexture("_ShadowMap2", Texture2D.whiteTexture);
            Shader.SetGlobalTexture("_ShadowMap3", Texture2D.whiteTexture);
            Shader.SetGlobalTexture("_ShadowMap4", Texture2D.whiteTexture);
            Shader.DisableKeyword("CUSTOM_SHADOWS_SCREEN");
            Shader.EnableKeyword("NO_CUSTOM_SHADOWS");
			if (_RenderTextures != null)
			{
				_RenderTextures.ForEach(rt => Destroy(rt));
				_RenderTextures.Clear();
			}
			// Cameras are turned off and detached from the destroyed textures.
			_Cameras.ForEach(cam => 
				{
					cam.gameObject.SetActive(false);
					cam.targetTexture = null;
				});
		}
    }

    private void FillBBox(Vector3 center, float dist )
    {
        // Places six points at distance dist along each world axis around center. Their bounding
        // box is a cube of side 2 dist, e.g. center (0, 0, 10) and dist 5 span x from -5 to 5.
        _BBoxVertices.Add(center + new Vector3(1, 0, 0) * dist);
        _BBoxVertices.Add(center + new Vector3(-1, 0, 0) * dist);
        _BBoxVertices.Add(center + new Vector3(0, 1, 0) * dist);
        _BBoxVertices.Add(center + new Vector3(0, -1, 0) * dist);
        _BBoxVertices.Add(center + new Vector3(0, 0, 1) * dist);
        _BBoxVertices.Add(center + new Vector3(0, 0, -1) * dist);
    }

    private void SetupUniformShadowProjection(int cascadeIndex)
    {
        _BBoxVertices.Clear();
        // Cascade indices here are one-based.
        Vector4 sp = this.splitPercentage[_props.cascadesCount - 1];

        _splits[0] = sp.x;
        _splits[1] = sp.y;
        _splits[2] = sp.z;
        _splits[3] = sp.w;
        
        // A single cascade covers the camera frustum cut at shadowsDistance, with the far
        // rectangle widened by 1.2 and no near shift.
        if (cascadeIndex == 1 && cascadeIndex == _props.cascadesCount)
        {
            ProjectionReporter.GetWorldSpaceCameraFrustum(_BBoxVertices, WorldCamera.projectionMatrix, WorldCamera.worldToCameraMatrix, 0, shadowsDistance, 1.2f);
        }
        else if (cascadeIndex == 1)
        {
            // First of several cascades: with shadowsDistance 0.75, sp.x 0.2 and far 1000, dist is
            // 150. The center sits 37.5 ahead of the camera and the points lie 225 from it.
            float dist = shadowsDistance * sp.x * WorldCamera.farClipPlane;
            Vector3 center = WorldCamera.transform.position + WorldCamera.transform.forward * dist * 0.25f;
            FillBBox(center, dist * 1.5f);
        }
        else if (cascadeIndex > 1 && cascadeIndex < _props.cascadesCount)
        {
            // Middle cascades: dist is this split's length and clDist the sum of earlier ones.
            // With splits 0.2 and 0.3, shadowsDistance 0.75 and far 1000, cascade 2 has dist 225
            // and clDist 150, so the center is 337.5 ahead and the points 375 from it.
            float dist = shadowsDistance * _splits[cascadeIndex - 1] * WorldCamera.farClipPlane;
            float clDist = 0.0f;
            for (int x = 0; x < cascadeIndex - 1; x++)
            {
                clDist += shadowsDistance * _splits[x] * WorldCamera.farClipPlane;
            }

            Vector3 center = WorldCamera.transform.position + WorldCamera.transform.forward * (dist + clDist) * 0.9f;
            FillBBox(center, dist + clDist);
        }
        else
        {
            // The last of several cascades uses the frustum with near corners slid forward by the
            // summed earlier fractions, e.g. 0.75 × (0.2 + 0.3) = 0.375 for cascade 3. This sum is
            // not multiplied by the far plane.
            float shift = 0;
            for (int i = 0; i < cascadeIndex - 1; i++)
            {
                shift += shadowsDistance * _splits[i];
            }
           
            ProjectionReporter.GetWorldSpaceCameraFrustum(_BBoxVertices, WorldCamera.projectionMatrix, WorldCamera.worldToCameraMatrix, shift , shadowsDistance, 1.2f);
        }

        // Copies each point except index 0, pushed ShadowShift back against the light direction.
        // The start index is fixed before the list grows, so 8 frustum points become 15 and 6 box
        // points become 11.
        for (int i = _BBoxVertices.Count - 1; i > 0; i--)
        {
            _BBoxVertices.Add(_BBoxVertices[i] + ShadowLight.transform.forward * -ShadowShift);
        }

        Matrix4x4 projectionBias;
        Matrix4x4 viewBias;

        // Both helpers fill the light's projection and view matrices from the points.
        if(betterUniform)
            UniformMath.calcBetterUniformShadowMtx(_BBoxVertices, out projectionBias, out viewBias, WorldCamera.worldToCameraMatrix, WorldCamera.transform.position, ShadowLight.transform.forward, WorldCamera.transform.forward);
        else
            UniformMath.calcUniformShadowMtx(_BBoxVertices, out projectionBias, out viewBias, WorldCamera.transform.position, ShadowLight.transform.forward, WorldCamera.transform.forward);
                
        // Shaders get the combined matrix converted for the graphics API with render-into-texture
        // on, while the camera takes the two matrices separately.
        Shader.SetGlobalMatrix(_cascadesParamsCached[cascadeIndex - 1], GL.GetGPUProjectionMatrix(projectionBias * viewBias, true));
        _Cameras[cascadeIndex - 1].projectionMatrix = projectionBias;
        _Cameras[cascadeIndex - 1].worldToCameraMatrix = viewBias;
    }
    /// <summary>
    /// Set render mode
    /// </summary>
    /// <param name="real">True if realtime, false - bakable</param>
    public void SetRealtime(bool real)
    {
        // The flag is stored even when shadows are off; Apply reads it later to activate cameras.
        _isRealtime = real;
        if (_props.enabled)
        {
            // Only the cameras in use are toggled.
            for (int i = 0; i < _props.cascadesCount; i++)
            {
                _Cameras[i].gameObject.SetActive(real);
            }
        }
    }
    /// <summary>
    /// Check, if realtime or not
    /// </summary>
    /// <returns>True - realtime, false - bakable</returns>
    public bool GetRealtime()
    {
        return _isRealtime;
    }

}
