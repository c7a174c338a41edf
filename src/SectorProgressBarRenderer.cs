/*
 * Draws a progress arc as a triangle fan: vertex 0 at the origin and segmentsCount rim points at
 * radius, spread between two angles given in degrees counterclockwise from +x. Start allocates the
 * arrays, writes the fan indices and a fixed quarter-circle UV layout, then fits the rim to
 * progressVal. floatValue clamps input to 0..1 and moves the rim only when the change since the
 * last rebuild reaches minimalStep. regenerateEveryFrame forces this on every Update, edit mode
 * included. direction decides how progress maps to the angle pair.
 */
using Game.Common;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[ExecuteInEditMode]
public class SectorProgressBarRenderer : MonoBehaviour, IFloatValueDependent
{
    private Mesh _mesh;
    private MeshFilter _meshFilter;
    private Vector3[] _vertices;
    private int[] _tri;
    private Vector3[] _normals;
    private Vector2[] _uv;

    public float maxAngle = 45;
    public float minAngle = 0;

    public int segmentsCount = 10;
    public float radius = 2f;
    public Vector2 uvUpperLeft = new Vector2(0, 1);
    public Vector2 uvBottomRight = new Vector2(1, 0);

    public float progressVal = 1;
    public float minimalStep = 0.01f;

    public enum ProgressBarGrowth
    {
        FromLeft,
        FromRight,
        FromCenter
    }

    public ProgressBarGrowth direction;

    public bool regenerateEveryFrame;

    void Start()
    {
        GenerateNewMesh();
        UpdateMeshForProgress(progressVal, true);
    }

    private void OnDestroy()
    {
        if (_mesh != null)
        {
            Object.Destroy(_mesh);
        }
        _mesh = null;
    }

    private void GenerateNewMesh()
    {
        // At least two rim points are needed because the angle steps divide by segmentsCount - 1.
        if (segmentsCount < 2)
        {
            segmentsCount = 2;
        }

        _mesh = new Mesh();

        _mesh.hideFlags = HideFlags.DontSave;
        _mesh.name = "SectorProgressBarRendererMesh";
        _mesh.MarkDynamic();
        _meshFilter = GetComponent<MeshFilter>();
        _meshFilter.mesh = _mesh;
        // One centre vertex plus segmentsCount rim points; 10 segments give 11 vertices and 30
        // index slots.
        int vertsInFace = segmentsCount + 1;
        int tCount = segmentsCount * 3;
        _vertices = new Vector3[vertsInFace];
        _tri = new int[tCount];
        _normals = new Vector3[vertsInFace];
        _uv = new Vector2[vertsInFace];

        SetupTrianglesAndNormals();
        GenerateUVs();

        _mesh.name = "sector";
        _mesh.vertices = _vertices;
        _mesh.triangles = _tri;
        _mesh.normals = _normals;
        _mesh.uv = _uv;
    }

    private float _previousValue;
    private float _floatValue;

    public float floatValue
    {
        get { return _floatValue; }
        set
        {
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

        float progressAngle = maxAngle - minAngle;

        switch (direction)
        {
            case ProgressBarGrowth.FromLeft:
                // FromLeft keeps the end at maxAngle and lowers the start: min 0, max 45 and
                // progress 0.4 give 27..45.
                UpdateMeshForNewAngles(maxAngle - (currentProgress * progressAngle), maxAngle);
                break;
            case ProgressBarGrowth.FromRight:
                // FromRight keeps the start at minAngle: the same numbers give 0..18.
                UpdateMeshForNewAngles(minAngle, minAngle + currentProgress * progressAngle);
                break;
            case ProgressBarGrowth.FromCenter:
                // FromCenter trims (1 - p)/2 of the range from each side: 13.5..31.5 for the same
                // numbers.
                UpdateMeshForNewAngles(minAngle + (1 - currentProgress) / 2 * progressAngle,
                    maxAngle - (1 - currentProgress) / 2 * progressAngle);
                break;
        }

        _previousValue = currentProgress;
    }

    private void GenerateUVs()
    {
        //uv-rect is relative to the unit rotation circle:
        //x go to right; y go to top; forward to cam
        //t-- is start point

        //t- ---- tx
        //|       |
        //|       |
        //|       |
        //ty ---- c


        Vector2 c = new Vector2(uvUpperLeft.x, uvBottomRight.y);
        // The centre vertex's UV is the corner (uvUpperLeft.x, uvBottomRight.y), which is (0,0)
        // with the defaults.
        _uv[0] = c;
        // UVs always cover a fixed 90° quarter circle whatever minAngle, maxAngle and progress
        // are, so each rim point keeps the same UV however the arc is resized.
        float sectorAngle = 90;
        float angleStep = sectorAngle / (segmentsCount - 1);
        // The UV radius is the rect width; with the defaults, the rim UVs run from (1,0) to (0,1),
        // 10° apart for segmentsCount 10.
        float uvSize = uvBottomRight.x - uvUpperLeft.x;
        Vector2 startUVEdge = new Vector2(uvSize, 0);

        for (int i = 0; i < segmentsCount; i++)
        {
            Vector2 rotatedVector = RotateZ(startUVEdge, i * angleStep);
            _uv[i + 1] = rotatedVector + c;
        }
    }

    private void UpdateMeshForNewAngles(float startAngle, float endAngle)
    {
        // Returns early for calls, such as a floatValue set, made before GenerateNewMesh has
        // allocated the arrays.
        if (_vertices == null)
            return;

        _vertices[0] = new Vector3(0, 0, 0);

        float progressAngle = endAngle - startAngle;

        // Dividing by segmentsCount - 1 puts the first rim point on startAngle and the last on
        // endAngle; 18° over 10 points gives 2° steps.
        float angleStep = progressAngle / (segmentsCount - 1);

        Vector3 startVector = new Vector3(radius, 0, 0);

        for (int i = 0; i < segmentsCount; i++)
        {
            Vector3 rotatedVector = RotateZ(startVector, (startAngle + i * angleStep));
            _vertices[i + 1] = rotatedVector;
        }
        _mesh.vertices = _vertices;
        _mesh.uv = _uv;

        _mesh.RecalculateBounds();
    }

    private void SetupTrianglesAndNormals()
    {
        _vertices[0] = -Vector3.forward;

        // Fan triangles (0, i+1, i+2) join each pair of neighbouring rim points to the centre;
        // segmentsCount 3 gives (0,1,2) and (0,2,3).
        for (int i = 0; i < segmentsCount - 1; i++)
        {
            _tri[i * 3] = 0;
            _tri[i * 3 + 1] = i + 1;
            _tri[i * 3 + 2] = i + 2;
            _vertices[i + 1] = -Vector3.forward;
        }
    }

    /// <summary>
    /// Rotates counterclockwise about z by the given degrees, and the result's z is always 0; e.g.
    /// (2,0,0) by 90 gives about (0,2,0).
    /// </summary>
    public Vector3 RotateZ(Vector3 v, float angle)
    {
        Vector3 result = new Vector3(0, 0, 0);

        angle *= Mathf.Deg2Rad;
        float sinus = Mathf.Sin(angle);
        float cosinus = Mathf.Cos(angle);

        float x = v.x;
        float y = v.y;

        result.x = (cosinus * x) - (sinus * y);
        result.y = (cosinus * y) + (sinus * x);

        return result;
    }

    void Update()
    {
        // The forced rebuild ignores minimalStep, so edits to progressVal or the angles show up
        // every frame.
        if (regenerateEveryFrame)
            UpdateMeshForProgress(progressVal, true);
    }
}
