// Stand-in for the Unity engine (UnityEngine): textures, sprites, materials, shaders and meshes as plain holders of their values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13,
        BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, YUY2 = 21,
        DXT1Crunched = 28, DXT5Crunched = 29, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33,
        ETC_RGB4 = 34, ATC_RGB4 = 35, ATC_RGBA8 = 36, EAC_R = 41, EAC_R_SIGNED = 42, EAC_RG = 43, EAC_RG_SIGNED = 44,
        ETC2_RGB = 45, ETC2_RGBA1 = 46, ETC2_RGBA8 = 47, ASTC_RGB_4x4 = 48, ASTC_RGBA_4x4 = 54, ETC_RGB4_3DS = 60, ETC_RGBA8_3DS = 61
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8,
        DefaultHDR = 9, ARGB64 = 10, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16, ARGBInt = 17,
        RGInt = 18, RInt = 19, BGRA32 = 20, RGB111110Float = 22, RG32 = 23, RGBAUShort = 24, RG16 = 25
    }

    public enum RenderTextureReadWrite
    {
        Default = 0,
        Linear = 1,
        sRGB = 2
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3
    }

    public enum SpriteMeshType
    {
        FullRect = 0,
        Tight = 1
    }

    public class Texture : Object
    {
        private int widthValue;
        private int heightValue;

        public virtual int width { get { return widthValue; } set { widthValue = value; } }
        public virtual int height { get { return heightValue; } set { heightValue = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }

    }

    public class Texture2D : Texture
    {
        private Color32[] pixels;
        private byte[] encoded;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            mipmapCount = mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
            pixels = new Color32[Math.Max(0, width * height)];
        }

        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }

        /// <summary>
        /// Builds a new 4x4 white texture on every read, while Unity hands back one shared built-in
        /// texture, so two reads here are never the same object.
        /// </summary>
        public static Texture2D whiteTexture { get { return Filled(new Color32(255, 255, 255, 255)); } }

        private static Texture2D Filled(Color32 c)
        {
            Texture2D t = new Texture2D(4, 4);
            for (int i = 0; i < t.pixels.Length; i++) t.pixels[i] = c;
            return t;
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped here, whatever wrapMode says; Unity clamps
        /// or repeats them by the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            if (pixels.Length == 0) return Color.clear;
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            pixels[y * width + x] = color;
        }

        public Color[] GetPixels()
        {
            Color[] r = new Color[pixels.Length];
            for (int i = 0; i < r.Length; i++) r[i] = pixels[i];
            return r;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }

        /// <summary>
        /// Copies only as many colors as both arrays hold, where Unity rejects an array whose
        /// length is not width times height.
        /// </summary>
        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < colors.Length && i < pixels.Length; i++) pixels[i] = colors[i];
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        /// <summary>
        /// These do nothing, since the stub has no GPU copy to upload to, and makeNoLongerReadable
        /// is ignored, so the pixels stay readable; Unity's Apply uploads the changed pixels.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        /// <summary>
        /// mipmapCount keeps its value from construction in both Resize overloads, and hasMipMap is
        /// ignored; in Unity the mip chain follows the new size and flag.
        /// </summary>
        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[Math.Max(0, width * height)];
            return true;
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.format = format;
            return Resize(width, height);
        }

        /// <summary>
        /// Does nothing here: no pixels are copied from RenderTexture.active, unlike Unity, which
        /// reads the active render target into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        // Keeps the bytes it was given; there is no image decoder in the stand-in.
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }

        /// <summary>
        /// Width, height and pixels stay as they were and markNonReadable is ignored; any non-empty
        /// bytes give true, where Unity decodes the image, resizes the texture to it and returns
        /// false for data it can't read.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            encoded = (byte[])data.Clone();
            return true;
        }

        /// <summary>
        /// Returns the bytes last passed to LoadImage, or an empty array, so pixels written with
        /// SetPixel never show up; Unity encodes the current pixels.
        /// </summary>
        public byte[] EncodeToPNG() { return encoded != null ? (byte[])encoded.Clone() : new byte[0]; }

    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;

        private bool created;

        public bool Create() { created = true; return true; }
        public void Release() { created = false; }
        public bool IsCreated() { return created; }
        public void DiscardContents() { }

        /// <summary>
        /// Every call makes a new texture and ReleaseTemporary does nothing, where Unity keeps a
        /// pool and can hand a released texture back out.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer, format); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) { return new RenderTexture(width, height, depthBuffer, format, readWrite); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing)
        {
            RenderTexture rt = new RenderTexture(width, height, depthBuffer, format, readWrite);
            rt.antiAliasing = antiAliasing;
            return rt;
        }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class Sprite : Object
    {
        private Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        /// <summary>
        /// Always centered on the origin here, ignoring the pivot; in Unity the pivot shifts the
        /// bounds.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }
        /// <summary>
        /// packed is always false and uv, vertices and triangles are always empty here, while Unity
        /// gives the sprite's generated mesh.
        /// </summary>
        public bool packed { get { return false; } }
        public Vector2[] uv { get { return new Vector2[0]; } }
        public Vector2[] vertices { get { return new Vector2[0]; } }
        public ushort[] triangles { get { return new ushort[0]; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero); }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            if (texture == null) return null;
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.pixelsPerUnit = pixelsPerUnit;
            s.border = border;
            return s;
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

        private Shader(string shaderName) { name = shaderName; }

        /// <summary>
        /// Every shader is reported supported with queue 2000 here; Unity reads the queue from the
        /// shader itself.
        /// </summary>
        public bool isSupported { get { return true; } }
        public static int globalMaximumLOD { get; set; } = -1;
        public int renderQueue { get { return 2000; } }

        // Every shader name finds a holder: the device's shaders are not part of the scripts.
        public static Shader Find(string name)
        {
            // Unity returns null for a shader name it does not know; here only a null or empty
            // name gives null.
            if (string.IsNullOrEmpty(name)) return null;
            Shader s;
            if (!shaders.TryGetValue(name, out s))
            {
                s = new Shader(name);
                shaders[name] = s;
            }
            return s;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!propertyIds.TryGetValue(name, out id))
            {
                id = propertyIds.Count + 1;
                propertyIds[name] = id;
            }
            return id;
        }

        internal static string IdToName(int id)
        {
            foreach (KeyValuePair<string, int> p in propertyIds)
                if (p.Value == id) return p.Key;
            return "#" + id;
        }

        public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
        public static void SetGlobalFloat(int nameID, float value) { globals[IdToName(nameID)] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { globals[name] = value; }
        public static void SetGlobalVector(int nameID, Vector4 value) { globals[IdToName(nameID)] = value; }
        public static void SetGlobalMatrix(string name, Matrix4x4 value) { globals[name] = value; }
        public static void SetGlobalMatrix(int nameID, Matrix4x4 value) { globals[IdToName(nameID)] = value; }
        public static void SetGlobalTexture(string name, Texture value) { globals[name] = value; }
        public static void SetGlobalTexture(int nameID, Texture value) { globals[IdToName(nameID)] = value; }

        public static void EnableKeyword(string keyword) { globals["keyword:" + keyword] = true; }
        public static void DisableKeyword(string keyword) { globals.Remove("keyword:" + keyword); }
        public static bool IsKeywordEnabled(string keyword) { return globals.ContainsKey("keyword:" + keyword); }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            foreach (KeyValuePair<string, object> p in source.values) values[p.Key] = p.Value;
            foreach (string k in source.keywords) keywords.Add(k);
            renderQueue = source.renderQueue;
            name = source.name;
        }

        [Obsolete("Creating materials from shader source string is no longer supported.")]
        public Material(string contents) { shader = Shader.Find(contents); }

        public Shader shader { get; set; }

        /// <summary>
        /// Fixed at 2000 until set, rather than following the shader as in Unity.
        /// </summary>
        public int renderQueue { get; set; } = 2000;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        private T Get<T>(string key, T fallback)
        {
            object v;
            return values.TryGetValue(key, out v) && v is T ? (T)v : fallback;
        }

        /// <summary>
        /// The shader is not consulted: a property counts once it has been set, and _Color and
        /// _MainTex always count, while Unity asks the shader's property list.
        /// </summary>
        public bool HasProperty(string name) { return values.ContainsKey(name) || name == "_Color" || name == "_MainTex"; }
        public bool HasProperty(int nameID) { return HasProperty(Shader.IdToName(nameID)); }

        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.IdToName(nameID), value); }
        public float GetFloat(string name) { return Get(name, 0f); }
        public float GetFloat(int nameID) { return GetFloat(Shader.IdToName(nameID)); }
        public void SetInt(string name, int value) { values[name] = (float)value; }
        public void SetInt(int nameID, int value) { SetInt(Shader.IdToName(nameID), value); }
        public int GetInt(string name) { return (int)Get(name, 0f); }
        public int GetInt(int nameID) { return GetInt(Shader.IdToName(nameID)); }
        public void SetColor(string name, Color value) { values[name] = value; }
        public void SetColor(int nameID, Color value) { SetColor(Shader.IdToName(nameID), value); }
        public Color GetColor(string name) { return Get(name, name == "_Color" ? Color.white : Color.clear); }
        public Color GetColor(int nameID) { return GetColor(Shader.IdToName(nameID)); }
        public void SetVector(string name, Vector4 value) { values[name] = value; }
        public void SetVector(int nameID, Vector4 value) { SetVector(Shader.IdToName(nameID), value); }
        public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
        public Vector4 GetVector(int nameID) { return GetVector(Shader.IdToName(nameID)); }
        public void SetMatrix(string name, Matrix4x4 value) { values[name] = value; }
        public void SetMatrix(int nameID, Matrix4x4 value) { SetMatrix(Shader.IdToName(nameID), value); }
        public void SetTexture(string name, Texture value) { values[name] = value; }
        public void SetTexture(int nameID, Texture value) { SetTexture(Shader.IdToName(nameID), value); }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public Texture GetTexture(int nameID) { return GetTexture(Shader.IdToName(nameID)); }
        public void SetTextureOffset(string name, Vector2 value) { values[name + "_ST.offset"] = value; }
        public void SetTextureOffset(int nameID, Vector2 value) { SetTextureOffset(Shader.IdToName(nameID), value); }
        public void SetTextureScale(string name, Vector2 value) { values[name + "_ST.scale"] = value; }
        public void SetTextureScale(int nameID, Vector2 value) { SetTextureScale(Shader.IdToName(nameID), value); }

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }

        /// <summary>
        /// Only the _Color value is blended; Unity blends every color and float property of the two
        /// materials.
        /// </summary>
        public void Lerp(Material start, Material end, float t)
        {
            color = Color.Lerp(start.color, end.color, t);
        }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] verticesValue = new Vector3[0];
        private List<int[]> subMeshes = new List<int[]> { new int[0] };
        private Vector3[] normalsValue = new Vector3[0];
        private Vector4[] tangentsValue = new Vector4[0];
        private Vector2[] uvValue = new Vector2[0], uv2Value = new Vector2[0], uv3Value = new Vector2[0], uv4Value = new Vector2[0];
        private Color[] colorsValue = new Color[0];
        private BoneWeight[] boneWeightsValue = new BoneWeight[0];
        private Matrix4x4[] bindposesValue = new Matrix4x4[0];

        public Mesh() { }

        // As in the engine, each channel is read and written as a copy, and null clears it.
        private static T[] Copy<T>(T[] value) { return value == null ? new T[0] : (T[])value.Clone(); }

        public Vector3[] vertices { get { return Copy(verticesValue); } set { verticesValue = Copy(value); } }
        public Vector3[] normals { get { return Copy(normalsValue); } set { normalsValue = Copy(value); } }
        public Vector4[] tangents { get { return Copy(tangentsValue); } set { tangentsValue = Copy(value); } }
        public Vector2[] uv { get { return Copy(uvValue); } set { uvValue = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(uv2Value); } set { uv2Value = Copy(value); } }
        public BoneWeight[] boneWeights { get { return Copy(boneWeightsValue); } set { boneWeightsValue = Copy(value); } }
        public Matrix4x4[] bindposes { get { return Copy(bindposesValue); } set { bindposesValue = Copy(value); } }

        // Colors are one channel, read as floats or as bytes.
        public Color[] colors { get { return Copy(colorsValue); } set { colorsValue = Copy(value); } }
        public Color32[] colors32
        {
            get { return Array.ConvertAll(colorsValue, c => (Color32)c); }
            set { colorsValue = value == null ? new Color[0] : Array.ConvertAll(value, c => (Color)c); }
        }

        // All sub-meshes' indices in order; setting them makes a mesh of one sub-mesh.
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] sub in subMeshes) all.AddRange(sub);
                return all.ToArray();
            }
            set
            {
                // Bounds are left as they were; Unity recalculates them when triangles are
                // assigned, while here they change only through RecalculateBounds or the bounds
                // setter.
                subMeshes.Clear();
                subMeshes.Add(Copy(value));
            }
        }

        public Bounds bounds { get; set; }
        public int vertexCount { get { return verticesValue.Length; } }

        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set
            {
                if (value < 0) throw new ArgumentException("subMeshCount can't be negative");
                while (subMeshes.Count < value) subMeshes.Add(new int[0]);
                if (subMeshes.Count > value) subMeshes.RemoveRange(value, subMeshes.Count - value);
            }
        }

        public void Clear() { Clear(true); }

        public void Clear(bool keepVertexLayout)
        {
            verticesValue = new Vector3[0];
            subMeshes = new List<int[]> { new int[0] };
            normalsValue = new Vector3[0];
            tangentsValue = new Vector4[0];
            uvValue = uv2Value = uv3Value = uv4Value = new Vector2[0];
            colorsValue = new Color[0];
            boneWeightsValue = new BoneWeight[0];
            bindposesValue = new Matrix4x4[0];
        }

        public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }
        public void SetColors(List<Color32> inColors) { colors32 = inColors.ToArray(); }

        private void CheckSubMesh(int submesh)
        {
            if (submesh < 0 || submesh >= subMeshes.Count)
                throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
        }

        /// <summary>
        /// Bounds are not recalculated here either, while Unity's SetTriangles does so by default.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh) { CheckSubMesh(submesh); subMeshes[submesh] = Copy(triangles); }
        public void SetTriangles(List<int> triangles, int submesh) { SetTriangles(triangles.ToArray(), submesh); }
        public int[] GetTriangles(int submesh) { CheckSubMesh(submesh); return Copy(subMeshes[submesh]); }

        // Joins the instances' meshes into this one, moved by their matrices when asked; with
        // mergeSubMeshes all indices make one sub-mesh, else each instance gives a sub-mesh.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
            List<Vector4> t = new List<Vector4>();
            List<Vector2> u = new List<Vector2>(), u2 = new List<Vector2>(), u3 = new List<Vector2>(), u4 = new List<Vector2>();
            List<Color> c = new List<Color>();
            bool hasN = false, hasT = false, hasU = false, hasU2 = false, hasU3 = false, hasU4 = false, hasC = false;
            List<int[]> subs = new List<int[]>();
            List<int> merged = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int offset = v.Count, count = m.verticesValue.Length;
                Matrix4x4 mat = useMatrices ? ci.transform : Matrix4x4.identity;
                Matrix4x4 normalMat = mat.inverse.transpose;
                foreach (Vector3 p in m.verticesValue) v.Add(mat.MultiplyPoint(p));
                hasN |= Channel(m.normalsValue, count, n, x => normalMat.MultiplyVector(x).normalized, Vector3.zero);
                hasT |= Channel(m.tangentsValue, count, t, x =>
                {
                    Vector3 d = mat.MultiplyVector(new Vector3(x.x, x.y, x.z)).normalized;
                    return new Vector4(d.x, d.y, d.z, x.w);
                }, Vector4.zero);
                hasU |= Channel(m.uvValue, count, u, x => x, Vector2.zero);
                hasU2 |= Channel(m.uv2Value, count, u2, x => x, Vector2.zero);
                hasU3 |= Channel(m.uv3Value, count, u3, x => x, Vector2.zero);
                hasU4 |= Channel(m.uv4Value, count, u4, x => x, Vector2.zero);
                hasC |= Channel(m.colorsValue, count, c, x => x, Color.white);
                // Always takes sub-mesh 0 of each mesh, where Unity takes the one named by the
                // instance's subMeshIndex.
                int[] src = m.subMeshes[0];
                int[] moved = new int[src.Length];
                for (int i = 0; i < src.Length; i++) moved[i] = src[i] + offset;
                if (mergeSubMeshes) merged.AddRange(moved); else subs.Add(moved);
            }
            Clear();
            verticesValue = v.ToArray();
            if (hasN) normalsValue = n.ToArray();
            if (hasT) tangentsValue = t.ToArray();
            if (hasU) uvValue = u.ToArray();
            if (hasU2) uv2Value = u2.ToArray();
            if (hasU3) uv3Value = u3.ToArray();
            if (hasU4) uv4Value = u4.ToArray();
            if (hasC) colorsValue = c.ToArray();
            subMeshes = mergeSubMeshes || subs.Count == 0 ? new List<int[]> { merged.ToArray() } : subs;
            RecalculateBounds();
        }

        // Adds one mesh's channel, or default values where the mesh lacks it; tells whether it had it.
        private static bool Channel<T>(T[] source, int count, List<T> into, Func<T, T> map, T missing)
        {
            bool has = source.Length == count && count > 0;
            for (int i = 0; i < count; i++) into.Add(has ? map(source[i]) : missing);
            return has;
        }

        public void RecalculateBounds()
        {
            if (verticesValue.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = verticesValue[0], max = verticesValue[0];
            foreach (Vector3 v in verticesValue)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            Bounds b = new Bounds();
            b.SetMinMax(min, max);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[verticesValue.Length];
            foreach (int[] sub in subMeshes)
            {
                for (int i = 0; i + 2 < sub.Length; i += 3)
                {
                    int a = sub[i], b = sub[i + 1], c = sub[i + 2];
                    Vector3 fn = Vector3.Cross(verticesValue[b] - verticesValue[a], verticesValue[c] - verticesValue[a]);
                    n[a] += fn;
                    n[b] += fn;
                    n[c] += fn;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normalsValue = n;
        }

        public void MarkDynamic() { }
        /// <summary>
        /// Both do nothing; with markNoLongerReadable true Unity frees the mesh's CPU-side data,
        /// but here every channel stays readable.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
    }

}
