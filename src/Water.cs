/*
 * Renders a water surface as a grid mesh shaded by a material built from the Shaders/Water
 * resource, both in play mode and in the editor. OnEnable builds the mesh and material if missing,
 * and on its first play-mode run lowers mesh resolution and wave count on low shader LODs. It also
 * pads the vertex-wave array to four. OnDisable destroys both objects, so the next enable
 * recreates them. Update pushes all settings, the four Gerstner waves, two normal-map layers and
 * the transform's plane vectors to the material every frame.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class Water : MonoBehaviour
{

	#region Data Structures

	/// <summary>
	/// One scrolling normal-map layer. Scale and Speed pass through as given, while Rotation is in
	/// degrees.
	/// </summary>
	[System.Serializable]
	public class NormalMapProperties
	{
		public float Scale;
		public float Rotation;
		public float Speed;

		public NormalMapProperties()
		{
			Scale = 0.001f;
			Rotation = 0f;
			Speed = 0.001f;
		}

		public NormalMapProperties(float scale, float rotation, float speed)
		{
			Scale = scale;
			Rotation = rotation;
			Speed = speed;
		}

		public Vector4 ShaderProperties
		{
			get
			{
				// Rotation is sent in radians, so 15 degrees becomes about 0.262. The w component
				// is always 0.
				return new Vector4(
					Scale,
					Rotation * Mathf.Deg2Rad,
					Speed,
					0f);
			}
		}
	}

	/// <summary>
	/// One Gerstner wave, whose direction and shape are packed into two vectors for the shader.
	/// </summary>
	[System.Serializable]
	public class GerstnerWave
	{
		public float Rotation;
		public float Amplitude;
		public float Steepness;
		public float Wavelength;
		public float Speed;

		public GerstnerWave()
		{
			Rotation = 0f;
			Amplitude = 1f;
			Steepness = 0f;
			Wavelength = 1f;
			Speed = 1f;
		}

		public GerstnerWave(float rotation, float amplitude, float steepness, float wavelength, float speed)
		{
			Rotation = rotation;
			Amplitude = amplitude;
			Steepness = steepness;
			Wavelength = wavelength;
			Speed = speed;
		}

		public Vector4 WaveDirection
		{
			get
			{
				// This rotates the up vector about Z by Rotation degrees, giving a direction in
				// the grid's XY plane with w 0. For example, 0 gives (0, 1, 0, 0) and 90 gives
				// (-1, 0, 0, 0).
				return Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0f, 0f, Rotation), Vector3.one).MultiplyVector(Vector3.up);
			}
		}

		public Vector4 WaveProperties
		{
			get
			{
				// Wavelength is sent as its reciprocal, so 7.8 becomes about 0.128. A Wavelength
				// of 0 gives infinity.
				return new Vector4(
					Steepness,
					Amplitude,
					1f / Wavelength,
					Speed);
			}
		}
	}

	#endregion

	#region Constants

	private static class Consts
	{
		public static readonly Bounds Bounds = new Bounds(Vector3.zero, Vector3.one * 99000000000f);
	}

	/// <summary>
	/// Shader property IDs are resolved once, so the per-frame Set calls avoid string lookups.
	/// </summary>
	private static class Uniforms
	{
		internal static readonly int _InvertedViewProjection = Shader.PropertyToID("_InvertedViewProjection");
		internal static readonly int _WaterPlanePoint = Shader.PropertyToID("_WaterPlanePoint");
		internal static readonly int _WaterPlaneNormal = Shader.PropertyToID("_WaterPlaneNormal");
		internal static readonly int _WaterPlaneTangent = Shader.PropertyToID("_WaterPlaneTangent");
		internal static readonly int _WaterPlaneBitangent = Shader.PropertyToID("_WaterPlaneBitangent");
		internal static readonly int _WaterPlaneBounds = Shader.PropertyToID("_WaterPlaneBounds");
		internal static readonly int _GridSize = Shader.PropertyToID("_GridSize");
		internal static readonly int _GridScale = Shader.PropertyToID("_GridScale");
		internal static readonly int _UpperColor = Shader.PropertyToID("_UpperColor");
		internal static readonly int _LowerColor = Shader.PropertyToID("_LowerColor");
		internal static readonly int _ColorAltitudes = Shader.PropertyToID("_ColorAltitudes");
		internal static readonly int _CubeReflectionTex = Shader.PropertyToID("_CubeReflectionTex");
		internal static readonly int _Reflectivity = Shader.PropertyToID("_Reflectivity");
		internal static readonly int _NormalMap = Shader.PropertyToID("_NormalMap");
		internal static readonly int _NormalMapProperties0 = Shader.PropertyToID("_NormalMapProperties0");
		internal static readonly int _NormalMapProperties1 = Shader.PropertyToID("_NormalMapProperties1");
		internal static readonly int _WaveDirection0 = Shader.PropertyToID("_WaveDirection0");
		internal static readonly int _WaveProperties0 = Shader.PropertyToID("_WaveProperties0");
		internal static readonly int _WaveDirection1 = Shader.PropertyToID("_WaveDirection1");
		internal static readonly int _WaveProperties1 = Shader.PropertyToID("_WaveProperties1");
		internal static readonly int _WaveDirection2 = Shader.PropertyToID("_WaveDirection2");
		internal static readonly int _WaveProperties2 = Shader.PropertyToID("_WaveProperties2");
		internal static readonly int _WaveDirection3 = Shader.PropertyToID("_WaveDirection3");
		internal static readonly int _WaveProperties3 = Shader.PropertyToID("_WaveProperties3");
		internal static readonly int _WaveAltitudeFading = Shader.PropertyToID("_WaveAltitudeFading");
		internal static readonly int _SpecularPower = Shader.PropertyToID("_SpecularPower");
		internal static readonly int _SpecularStrength = Shader.PropertyToID("_SpecularStrength");
		internal static readonly int _DiffuseStrength = Shader.PropertyToID("_DiffuseStrength");
		internal static readonly int _AmbientStrength = Shader.PropertyToID("_AmbientStrength");
		internal static readonly int _FadeStart = Shader.PropertyToID("_FadeStart");
		internal static readonly int _FadeEnd = Shader.PropertyToID("_FadeEnd");
	}

	#endregion
	
	public int MeshWidth = 50;
	public int MeshHeight = 50;
	public float GridScale = 1.0f;
	/// <summary>
	/// Selects the _WAVECOUNT_* shader keyword in Update. In play mode, OnEnable overrides it on
	/// low shader LODs.
	/// </summary>
	public int WaveCount = 4;

	public float Reflectivity = 0.5f;

	public float SpecularPower = 10.0f;
	public float SpecularStrength = 0.5f;

	public bool ProbeReflection = false;
	public Cubemap CubeReflection;
	
	public Texture NormalMap;
	public NormalMapProperties[] NormalWaves = new NormalMapProperties[2] { new NormalMapProperties(0.005f, 15f, -5f), new NormalMapProperties(0.01f, -30f, 3f) };
	
	public GerstnerWave[] VertexWaves = new GerstnerWave[4] { new GerstnerWave(-180f, 2.47f, 2.0f, 7.8f, 1f),
															  new GerstnerWave(-98f, 1.43f, 0.49f, 12.4f, 1.6f),
															  new GerstnerWave(-140f, 0.23f, 0.125f, 2f, 1.5f),
															  new GerstnerWave(40f, 0.3f, 0.25f, 1f, 0.25f)};

	public float WaveAmplitudeFadingStartDistance = 200f;
	public float WaveAmplitudeFadingEndDistance = 300f;

	public Color UpperColor = Color.white;
	public Color LowerColor = Color.black;
	
	public float DiffuseStrength = 1f;
	public float AmbientStrength = 1f;
	
	public bool FadeToTransparency = false;
	public float FadeStart = 100f;
	public float FadeEnd = 200f;

	Mesh _mesh;
	MeshFilter _meshFilter;
	MeshRenderer _meshRenderer;
	Material _material;
	Transform _transform;
	bool _qualityAdjusted;

	/// <summary>
	/// This is the altitude range for the color gradient: the transform's height minus and plus the
	/// summed amplitudes of the first three vertex waves. With the default waves at height 0, that
	/// is (-4.13, 4.13).
	/// </summary>
	private Vector2 ColorAltitudes
	{
		get
		{
			// Calculate waves
			Vector2 altitudes = new Vector2(transform.position.y, transform.position.y);

			for (int i = 0; i < 3; i++)
			{
				altitudes.x -= VertexWaves[i].Amplitude;
				altitudes.y += VertexWaves[i].Amplitude;
			}

			return altitudes;
		}
	}
	
	/// <summary>
	/// Builds a width × height vertex grid at integer XY coordinates, with UVs from 0 to 1 and two
	/// triangles per cell. World placement is left to the shader, which receives the plane vectors
	/// and grid size from Update. A 50 × 50 grid gives 2500 vertices and 4802 triangles.
	/// </summary>
	Mesh CreateWaterMesh(int width, int height)
	{
		Vector3[] vertices = new Vector3[width * height];
		Vector2[] uvs = new Vector2[width * height];

		for(int y = 0; y < height; y++)
		{
			for(int x = 0; x < width; x++)
			{
				vertices[y * width + x] = new Vector3(x, y, 0);
				uvs[y * width + x] = new Vector2(((x) / (float)(width-1)), ((y) / (float)(height-1)));
			}
		}

		List<int> indices = new List<int>();
		for (int y = 0; y < height - 1; y++)
		{
			for (int x = 0; x < width - 1; x++)
			{
				// The two triangles of each cell share the edge from index + 1 to index + width.
				int index = y * width + x;
				indices.Add(index);
				indices.Add(index + width);
				indices.Add(index + 1);
				indices.Add(index + 1);
				indices.Add(index + width);
				indices.Add(index + width + 1);
			}
		}

		Mesh sMesh = new Mesh
		{
			vertices = vertices,
			uv = uvs,
			triangles = indices.ToArray()
		};

		sMesh.name = "IndexGrid_" + width + "x" + height;
		sMesh.RecalculateBounds();
		sMesh.RecalculateNormals();

		// Make sure to set the bounds appropriatly so that the mesh does not get culled.
		// Note that the mesh is aligned to a actual grid, so we do not need the center point.
		sMesh.bounds = Consts.Bounds;

		return sMesh;
	}

	void OnEnable()
	{
		// Get main components
		_meshFilter = GetComponent<MeshFilter>();
		_meshRenderer = GetComponent<MeshRenderer>();
		_transform = base.transform;

		//adjust quality to low-end devices
		if( Application.isPlaying && !_qualityAdjusted)
		{
			// The flag is set before the switch, so the reductions happen only once per component
			// and not on every re-enable.
			_qualityAdjusted = true;
			// Clamping to 400 sends every LOD of 400 or more to the first case. At 300, integer
			// division turns a 50 × 50 grid into 37 × 37.
			switch (Mathf.Min(Shader.globalMaximumLOD, 400))
			{
			case 400:
				WaveCount = 4;
				break;

			case 300:
				MeshWidth = MeshWidth * 3 / 4;
				MeshHeight = MeshHeight * 3 / 4;
				WaveCount = 3;
				break;
                
			// Any LOD below 400 other than 300 falls to the lowest detail.
			default:
				MeshWidth = 10;
				MeshHeight = 10;
				WaveCount = 1;
				break;
			}
		}

		// Update reads four waves every frame, so shorter arrays are padded; missing slots below
		// index 3 get a flat wave, so no slot is left null.
		if (VertexWaves.Length < 4)
		{
			int waveCount = VertexWaves.Length;
			System.Array.Resize(ref VertexWaves, 4);
			for (int i = waveCount; i < 3; i++)
				VertexWaves[i] = new GerstnerWave(0f, 0f, 0f, 1f, 0f);
			VertexWaves[3] = new GerstnerWave(40f, 0.3f, 0.25f, 1f, 0.25f);
		}
		
		// Create mesh
		if (!_mesh)
		{
			// Unity's null test also treats destroyed objects as missing, so a mesh destroyed in
			// OnDisable is rebuilt here.
			_mesh = CreateWaterMesh(MeshWidth, MeshHeight);
			// DontSave keeps the generated mesh out of saved scenes, which matters because the
			// component also runs in edit mode.
			_mesh.hideFlags = HideFlags.DontSave;
		}

		// Create material
		if (!_material)
		{
			_material = new Material(Resources.Load<Shader>("Shaders/Water"));
			_material.hideFlags = HideFlags.HideAndDontSave;
		}

		// Assign properties
		if (!_meshFilter.sharedMesh)
		{
			// A mesh or material already on the filter or renderer is kept. The generated ones
			// only fill empty slots.
			_meshFilter.sharedMesh = _mesh; 
		}

		if (!_meshRenderer.sharedMaterial)
		{
			_meshRenderer.sharedMaterial = _material;
		}
	}

	void OnDisable()
	{
		// Release mesh
		_meshFilter.sharedMesh = null;
		// Destroy is only allowed in play mode, so the editor path uses DestroyImmediate.
		if (Application.isPlaying) Destroy(_mesh); else DestroyImmediate(_mesh);
		_mesh = null;

		// Release material
		_meshRenderer.sharedMaterial = null;
		if (Application.isPlaying) Destroy(_material); else DestroyImmediate(_material);
		_material = null;
	}

	void Update()
	{
		Texture cubeReflectionTex = null;

		// With ProbeReflection, the cubemap comes from a ReflectionProbe on this GameObject, and
		// it stays null if there is none.
		if( ProbeReflection )
		{
			ReflectionProbe reflectionProbe = GetComponent<ReflectionProbe>();

			if(reflectionProbe)
				cubeReflectionTex = reflectionProbe.bakedTexture;
		}
		else
		{
			cubeReflectionTex = CubeReflection;
		}

	
		// Exactly one keyword is enabled for 4, 3 or 2 waves. Any other count, such as the 1 set
		// on low-end devices, disables all three.
		switch( WaveCount )
		{	case 4:
					_material.EnableKeyword("_WAVECOUNT_4");
					_material.DisableKeyword("_WAVECOUNT_3");
					_material.DisableKeyword("_WAVECOUNT_2");
				break;

			case 3:
					_material.DisableKeyword("_WAVECOUNT_4");
					_material.EnableKeyword("_WAVECOUNT_3");
					_material.DisableKeyword("_WAVECOUNT_2");
				break;
				
			case 2:
					_material.DisableKeyword("_WAVECOUNT_4");
					_material.DisableKeyword("_WAVECOUNT_3");
					_material.EnableKeyword("_WAVECOUNT_2");
				break;

			default:
					_material.DisableKeyword("_WAVECOUNT_4");
					_material.DisableKeyword("_WAVECOUNT_3");
					_material.DisableKeyword("_WAVECOUNT_2");
				break;
		}

		_material.SetVector(Uniforms._WaveDirection0, VertexWaves[0].WaveDirection);
		_material.SetVector(Uniforms._WaveProperties0, VertexWaves[0].WaveProperties);
		_material.SetVector(Uniforms._WaveDirection1, VertexWaves[1].WaveDirection);
		_material.SetVector(Uniforms._WaveProperties1, VertexWaves[1].WaveProperties);
		_material.SetVector(Uniforms._WaveDirection2, VertexWaves[2].WaveDirection);
		_material.SetVector(Uniforms._WaveProperties2, VertexWaves[2].WaveProperties);
		_material.SetVector(Uniforms._WaveDirection3, VertexWaves[3].WaveDirection);
		_material.SetVector(Uniforms._WaveProperties3, VertexWaves[3].WaveProperties);

		// The start and end fading distances travel together in the x and y of one vector.
		_material.SetVector(Uniforms._WaveAltitudeFading, new Vector2(WaveAmplitudeFadingStartDistance, WaveAmplitudeFadingEndDistance));
		
		_material.SetColor(Uniforms._UpperColor, UpperColor);
		_material.SetColor(Uniforms._LowerColor, LowerColor);
		_material.SetVector(Uniforms._ColorAltitudes, ColorAltitudes);

		_material.SetVector(Uniforms._WaterPlanePoint, _transform.position);
		_material.SetVector(Uniforms._WaterPlaneNormal, _transform.up);
		_material.SetVector(Uniforms._WaterPlaneTangent, _transform.forward);
		_material.SetVector(Uniforms._WaterPlaneBitangent, _transform.right);

		// This sends vertex counts and cell counts, so a 50 × 50 grid gives (50, 50, 49, 49).
		_material.SetVector(Uniforms._GridSize, new Vector4(MeshWidth, MeshHeight, MeshWidth - 1, MeshHeight - 1));
		_material.SetFloat(Uniforms._GridScale, GridScale);

		_material.SetTexture(Uniforms._CubeReflectionTex, cubeReflectionTex);
		_material.SetFloat(Uniforms._Reflectivity, Reflectivity);
		_material.SetFloat(Uniforms._SpecularPower, SpecularPower);
		_material.SetFloat(Uniforms._SpecularStrength, SpecularStrength);

		_material.SetTexture(Uniforms._NormalMap, NormalMap);
		// NormalWaves needs at least two entries, because both layers are read every frame.
		_material.SetVector(Uniforms._NormalMapProperties0, NormalWaves[0].ShaderProperties);
		_material.SetVector(Uniforms._NormalMapProperties1, NormalWaves[1].ShaderProperties);

		_material.SetFloat(Uniforms._DiffuseStrength, DiffuseStrength);
		_material.SetFloat(Uniforms._AmbientStrength, AmbientStrength);

		// Fade distances are only sent while the keyword is on. When it is off, the material keeps
		// whatever values it last had.
		if (FadeToTransparency)
		{
			_material.EnableKeyword("_FADE_TO_TRANSPARENCY");
			_material.SetFloat(Uniforms._FadeStart, FadeStart);
			_material.SetFloat(Uniforms._FadeEnd, FadeEnd);
		}
		else
		{
			_material.DisableKeyword("_FADE_TO_TRANSPARENCY");
		}
	}
}
