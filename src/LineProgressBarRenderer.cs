/*
 * Draws a horizontal progress bar as one runtime mesh of two quads: a background quad in vertices
 * 0–3 and a progress quad in vertices 4–7. Start builds the whole mesh once with GenerateNewMesh
 * and then shapes it for progressVal. After that, only the progress quad's edge vertices move,
 * along with their UVs when cutUV is set. Values arrive through floatValue, clamped to 0..1, which
 * rebuilds only when the change since the last rebuild reaches minimalStep. regenerateEveryFrame
 * instead forces a rebuild from progressVal on every Update. Every update writes into arrays
 * allocated in Start, so it depends on Start having run.
 */
using GameUI.Tools;
using Game.Common;
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class LineProgressBarRenderer : MonoBehaviour, IFloatValueDependent
{
    public Vector2 backgroundUVUpperLeft = new Vector2(0, 0);
    public Vector2 backgroundUVBottomRight = new Vector2(1, 1);

    public Vector2 progressUVUpperLeft = new Vector2(0, 0);
    public Vector2 progressUVBottomRight = new Vector2(1, 1);

    public float backgroundLength = 10;

    public float backgroundWidth = 1;
    public float progressLength = 10;
    public float progressWidth = 1;

    /// <summary>
    /// Fraction read by Start and by the per-frame rebuild; floatValue writes it too.
    /// </summary>
    public float progressVal = 1;
    /// <summary>
    /// Compared against the value at the last rebuild, not the last set: with 0.02 and a rebuild at
    /// 0.50, setting 0.51 is skipped, but a later 0.52 rebuilds.
    /// </summary>
    public float minimalStep = 0.02f;
    /// <summary>
    /// Z position of the background quad; the progress quad is placed at _progressZOffset instead.
    /// </summary>
    private float _backgroundZOffset = 0.05f;
    public ProgressBarGrowth direction;
    public bool cutUV;
    public bool hideBackGround;
    public bool regenerateEveryFrame;
    public float overallProgressOffset;

    private MeshFilter _meshFilter;
    private Mesh _mesh;
    private Vector3[] _vertices;
    private int[] _tri;
    private Vector3[] _normals;
    private Vector2[] _uv;
    private float _progressZOffset;
    private float _previousValue;
    private float _floatValue;


    public enum ProgressBarGrowth
    {
        FromLeft,
        FromRight,
        FromCenter
    }

    void Start()
    {
        GenerateNewMesh();
        UpdateMeshForProgress(progressVal, true);
    }

    private void OnDestroy()
    {
        if (_mesh != null)
        {
            // The mesh is made with new in GenerateNewMesh rather than coming from an asset, so it
            // is destroyed together with this component.
            Object.Destroy(_mesh);
        }

        _mesh = null;
    }

    public float floatValue
    {
        get { return _floatValue; }
        set
        {
            // Out-of-range input is clamped, e.g. 1.3 becomes 1 and -0.2 becomes 0.
            if (value > 1f)
            {
                value = 1f;
            }

            if (value < 0f)
            {
                value = 0f;
            }

            _floatValue = value;
            progressVal = value;
            UpdateMeshForProgress(progressVal, false);
        }
    }

    private void UpdateMeshForProgress(float currentProgress, bool forceUpdate)
    {
        if (Mathf.Abs(currentProgress - _previousValue) < minimalStep && forceUpdate == false)
            return;

        // Progress-quad indices: 4 and 6 are bottom and top of its left (-x) edge, and 5 and 7 are
        // bottom and top of its right (+x) edge, as laid out in CreateVertexDataForProgress.
        int a = 4;
        int b = 6;
        int c = 5;
        int d = 7;

        // Squeezes progress into a band centred in the bar: with offset 0.2, progress 0 maps to
        // 0.1 and progress 1 to 1/1.2 + 0.1 ≈ 0.933; with offset 0 the value passes through
        // unchanged.
        float effectivePercent = currentProgress / (1 + overallProgressOffset);

        effectivePercent += overallProgressOffset/2;

        switch (direction)
        {
            case ProgressBarGrowth.FromLeft:
                // Only the right edge moves, to x = -L/2 + L·e, so with length 10 and e 0.5 it
                // sits at 0, the middle of the bar.
                _vertices[c] = new Vector3(-progressLength / 2 + progressLength * effectivePercent, -progressWidth / 2, _progressZOffset);
                _vertices[d] = new Vector3(-progressLength / 2 + progressLength * effectivePercent, progressWidth / 2, _progressZOffset);
                if (cutUV)
                {
                    // U runs from progressUVBottomRight.x at e 0 to progressUVUpperLeft.x at e 1,
                    // matching the right-edge UV set at build time, so the texture is cut off with
                    // the edge rather than squeezed.
                    float newU = progressUVBottomRight.x + (progressUVUpperLeft.x - progressUVBottomRight.x) * effectivePercent;
                    _uv[c] = new Vector2(newU, progressUVUpperLeft.y);
                    _uv[d] = new Vector2(newU, progressUVBottomRight.y);
                }
                break;
            case ProgressBarGrowth.FromRight:
                // Mirror of FromLeft: the left edge moves to -L/2 + L·(1 - e) while the right edge
                // stays at +L/2.
                _vertices[a] = new Vector3(-progressLength / 2 + progressLength * (1 - effectivePercent), -progressWidth / 2, _progressZOffset);
                _vertices[b] = new Vector3(-progressLength / 2 + progressLength * (1 - effectivePercent), progressWidth / 2, _progressZOffset);
                if (cutUV)
                {
                    float newU = progressUVBottomRight.x + (progressUVUpperLeft.x - progressUVBottomRight.x) * (1 - effectivePercent);
                    _uv[a] = new Vector2(newU, progressUVUpperLeft.y);
                    _uv[b] = new Vector2(newU, progressUVBottomRight.y);
                }
                break;
            case ProgressBarGrowth.FromCenter:
                // Both edges move symmetrically about x 0: length 10 and e 0.5 give edges at -2.5
                // and 2.5, so the bar is L·e wide.
                float x1 = progressLength / 2 * effectivePercent;
                float x2 = -progressLength / 2 * effectivePercent;

                _vertices[c] = new Vector3(x1, -progressWidth / 2, _progressZOffset);
                _vertices[d] = new Vector3(x1, progressWidth / 2, _progressZOffset);
                _vertices[a] = new Vector3(x2, -progressWidth / 2, _progressZOffset);
                _vertices[b] = new Vector3(x2, progressWidth / 2, _progressZOffset);

                if (cutUV)
                {
                    // At e 0 both edge U values meet at the midpoint of the two U limits, and they
                    // spread outward as e grows, reaching the build-time values at e 1.
                    float newU1 = progressUVUpperLeft.x - (progressUVUpperLeft.x - progressUVBottomRight.x) / 2 *
                                  (1 - effectivePercent);
                    _uv[c] = new Vector2(newU1, progressUVUpperLeft.y);
                    _uv[d] = new Vector2(newU1, progressUVBottomRight.y);

                    float newU2 = progressUVBottomRight.x + (progressUVUpperLeft.x - progressUVBottomRight.x) / 2 *
                                  (1 - effectivePercent);
                    _uv[a] = new Vector2(newU2, progressUVUpperLeft.y);
                    _uv[b] = new Vector2(newU2, progressUVBottomRight.y);
                }
                break;
        }

        // Only vertices and UVs are reassigned; the triangles and normals from GenerateNewMesh
        // stay valid because the vertex count never changes.
        _mesh.vertices = _vertices;
        _mesh.uv = _uv;
        // This is the reference point for the next minimalStep check.
        _previousValue = currentProgress;

        // Bounds are recomputed so that culling follows the moved edges.
        _mesh.RecalculateBounds();
    }

    void Update()
    {
        // The forced rebuild ignores minimalStep, so direct edits to progressVal show up every
        // frame.
        if (regenerateEveryFrame)
            UpdateMeshForProgress(progressVal, true);
    }

    private void GenerateNewMesh()
    {
        _mesh = new Mesh();
        // DontSave keeps the runtime mesh out of saved scenes, and MarkDynamic marks it for
        // frequent vertex rewrites.
        _mesh.hideFlags = HideFlags.DontSave;
        _mesh.name = "LineProgressBarRendererMesh";
        _mesh.MarkDynamic();
        _meshFilter = GetComponent<MeshFilter>();
        _meshFilter.mesh = _mesh;
        // Two quads need 8 vertices and (8/2)*3 = 12 triangle indices, two triangles per quad.
        int vertsInFace = 8;
        int tCount = (vertsInFace / 2) * 3;
        _vertices = new Vector3[vertsInFace];
        _tri = new int[tCount];
        _normals = new Vector3[vertsInFace];
        _uv = new Vector2[vertsInFace];

        CreateVertexDataForBackground();
        CreateVertexDataForProgress();

        _mesh.vertices = _vertices;
        _mesh.triangles = _tri;
        _mesh.normals = _normals;
        _mesh.uv = _uv;
    }

    private void CreateVertexDataForBackground()
    {
        int vertexArrayOffset = 0;
        int trisArrayOffset = 0;
        // Spans ±backgroundLength/2 by ±backgroundWidth/2 around the origin, in the order
        // bottom-left, bottom-right, top-left, top-right, which SetupQuadsFromVertexes and the UV
        // code rely on.
        _vertices[vertexArrayOffset] = new Vector3(-backgroundLength / 2, -backgroundWidth / 2, _backgroundZOffset);
        _vertices[vertexArrayOffset + 1] = new Vector3(backgroundLength / 2, -backgroundWidth / 2, _backgroundZOffset);
        _vertices[vertexArrayOffset + 2] = new Vector3(-backgroundLength / 2, backgroundWidth / 2, _backgroundZOffset);
        _vertices[vertexArrayOffset + 3] = new Vector3(backgroundLength / 2, backgroundWidth / 2, _backgroundZOffset);

        // With hideBackGround, all six indices become 0, so the background triangles have zero
        // area and draw nothing, though its vertices remain.
        SetupQuadsFromVertexes(vertexArrayOffset, trisArrayOffset, hideBackGround);

        // U comes from backgroundUVBottomRight.x on the left (-x) edge and from
        // backgroundUVUpperLeft.x on the right; V comes from UpperLeft.y on the bottom row and
        // BottomRight.y on the top row.
        _uv[vertexArrayOffset] = new Vector2(backgroundUVBottomRight.x, backgroundUVUpperLeft.y);
        _uv[vertexArrayOffset + 1] = new Vector2(backgroundUVUpperLeft.x, backgroundUVUpperLeft.y);
        _uv[vertexArrayOffset + 2] = new Vector2(backgroundUVBottomRight.x, backgroundUVBottomRight.y);
        _uv[vertexArrayOffset + 3] = new Vector2(backgroundUVUpperLeft.x, backgroundUVBottomRight.y);
    }

    private void CreateVertexDataForProgress()
    {
        // The progress quad follows the background, with vertices from 4 and indices from 6, and
        // is built at full length so later updates only move its edges.
        int vertexArrayOffset = 4;
        int trisArrayOffset = 6;
        _vertices[vertexArrayOffset] = new Vector3(-progressLength / 2, -progressWidth / 2, _progressZOffset);
        _vertices[vertexArrayOffset + 1] = new Vector3(progressLength / 2, -progressWidth / 2, _progressZOffset);
        _vertices[vertexArrayOffset + 2] = new Vector3(-progressLength / 2, progressWidth / 2, _progressZOffset);
        _vertices[vertexArrayOffset + 3] = new Vector3(progressLength / 2, progressWidth / 2, _progressZOffset);

        // The progress triangles are never collapsed; the visible size of the bar comes only from
        // its edge positions.
        SetupQuadsFromVertexes(vertexArrayOffset, trisArrayOffset, false);

        _uv[vertexArrayOffset] = new Vector2(progressUVBottomRight.x, progressUVUpperLeft.y);
        _uv[vertexArrayOffset + 1] = new Vector2(progressUVUpperLeft.x, progressUVUpperLeft.y);
        _uv[vertexArrayOffset + 2] = new Vector2(progressUVBottomRight.x, progressUVBottomRight.y);
        _uv[vertexArrayOffset + 3] = new Vector2(progressUVUpperLeft.x, progressUVBottomRight.y);
    }

    private void SetupQuadsFromVertexes(int vertexArrayOffset, int trisArrayOffset, bool makeQuadReduced)
    {
        // Triangles are (0,2,1) and (2,3,1) relative to the offset and share the 1–2 diagonal;
        // offset 4 gives (4,6,5) and (6,7,5).
        _tri[trisArrayOffset] = vertexArrayOffset;
        _tri[trisArrayOffset + 1] = vertexArrayOffset + 2;
        _tri[trisArrayOffset + 2] = vertexArrayOffset + 1;

        _tri[trisArrayOffset + 3] = vertexArrayOffset + 2;
        _tri[trisArrayOffset + 4] = vertexArrayOffset + 3;
        _tri[trisArrayOffset + 5] = vertexArrayOffset + 1;

        if (makeQuadReduced)
        {
            _tri[trisArrayOffset] = 0;
            _tri[trisArrayOffset + 1] = 0;
            _tri[trisArrayOffset + 2] = 0;

            _tri[trisArrayOffset + 3] = 0;
            _tri[trisArrayOffset + 4] = 0;
            _tri[trisArrayOffset + 5] = 0;
        }

        // Every normal is -Vector3.forward, facing the -z side.
        _normals[vertexArrayOffset] = -Vector3.forward;
        _normals[vertexArrayOffset + 1] = -Vector3.forward;
        _normals[vertexArrayOffset + 2] = -Vector3.forward;
        _normals[vertexArrayOffset + 3] = -Vector3.forward;
    }
}
