// Stand-in for the Unity engine (UnityEngine): Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer,
// MeshFilter, TextMesh, Projector and LODGroup. They hold their values and draw nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] _sharedMaterials = new Material[0];
        bool _enabled = true;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        // Nothing is drawn, so no renderer is ever seen by a camera.
        public bool isVisible { get { return false; } }

        /// <summary>
        /// In this stub the box always has zero size and sits at the transform's position. Unity
        /// gives the world-space box around what the renderer draws.
        /// </summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        public UnityEngine.Rendering.LightProbeUsage lightProbeUsage { get; set; }
        public UnityEngine.Rendering.ReflectionProbeUsage reflectionProbeUsage { get; set; }

        public Material sharedMaterial
        {
            get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set
            {
                if (_sharedMaterials.Length == 0)
                    _sharedMaterials = new Material[1];
                _sharedMaterials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_sharedMaterials.Clone(); }
            set { _sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        // As in the engine, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                Material[] own = materials;
                return own.Length > 0 ? own[0] : null;
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _sharedMaterials.Length; i++)
                {
                    Material shared = _sharedMaterials[i];
                    if (shared != null && !shared.name.EndsWith(" (Instance)"))
                    {
                        var copy = new Material(shared);
                        copy.name = shared.name + " (Instance)";
                        _sharedMaterials[i] = copy;
                    }
                }
                return (Material[])_sharedMaterials.Clone();
            }
            set { sharedMaterials = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public bool updateWhenOffscreen { get; set; }

        /// <summary>
        /// This stub only moves the mesh's stored local box and scales it by lossyScale, ignoring
        /// rotation and bones. Unity's world-space box takes the renderer's rotation into account.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                if (sharedMesh == null)
                    return base.bounds;
                Bounds local = sharedMesh.bounds;
                return new Bounds(transform.TransformPoint(local.center), Vector3.Scale(local.size, transform.lossyScale));
            }
        }

        /// <summary>
        /// This stub copies the rest data of sharedMesh and ignores bones. It leaves mesh untouched
        /// when sharedMesh is null. Unity's BakeMesh writes the mesh in its current skinned pose.
        /// </summary>
        public void BakeMesh(Mesh mesh)
        {
            if (sharedMesh == null)
                return;
            mesh.vertices = sharedMesh.vertices;
            mesh.normals = sharedMesh.normals;
            mesh.uv = sharedMesh.uv;
            mesh.triangles = sharedMesh.triangles;
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];

        public int numPositions
        {
            get { return _positions.Length; }
            set { System.Array.Resize(ref _positions, value); }
        }

        Color _startColor = Color.white;
        Color _endColor = Color.white;

        public void SetPosition(int index, Vector3 position)
        {
            _positions[index] = position;
        }

        public void SetColors(Color start, Color end)
        {
            _startColor = start;
            _endColor = end;
        }
    }

    public class MeshFilter : Component
    {
        Mesh _mesh;

        public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; } }

        // As in the engine, reading mesh gives this filter its own copy of the shared one.
        public Mesh mesh
        {
            get
            {
                if (_mesh != null && !_mesh.name.EndsWith(" Instance"))
                {
                    Mesh copy = Object.Instantiate(_mesh);
                    copy.name = _mesh.name + " Instance";
                    _mesh = copy;
                }
                return _mesh;
            }
            set { _mesh = value; }
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class Projector : Behaviour
    {
        public Material material { get; set; }
    }

    public class LODGroup : Component
    {
        int _forcedLod = -1;

        public bool enabled { get; set; } = true;
        public int lodCount { get; set; }

        public void ForceLOD(int index)
        {
            _forcedLod = index;
        }
    }
}
