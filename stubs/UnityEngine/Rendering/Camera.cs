// Stand-in for the Unity engine (UnityEngine): Camera and CameraClearFlags. The camera keeps its settings
// and does the engine's projection maths; Render() draws nothing.

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float _fieldOfView = 60f;
        float _nearClipPlane = 0.3f;
        float _farClipPlane = 1000f;
        float _orthographicSize = 5f;
        float _aspect = -1f;
        bool _customProjection;
        bool _customWorldToCamera;
        Matrix4x4 _projectionMatrix = Matrix4x4.identity;
        Matrix4x4 _worldToCameraMatrix = Matrix4x4.identity;
        Rect _rect = new Rect(0f, 0f, 1f, 1f);

        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
                        return camera;
                }
                return null;
            }
        }

        public float fieldOfView { get { return _fieldOfView; } set { _fieldOfView = value; } }
        public float nearClipPlane { get { return _nearClipPlane; } set { _nearClipPlane = value; } }
        public float farClipPlane { get { return _farClipPlane; } set { _farClipPlane = value; } }
        public bool orthographic { get; set; }
        public float orthographicSize { get { return _orthographicSize; } set { _orthographicSize = value; } }
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get { return _rect; } set { _rect = value; } }

        public int pixelWidth
        {
            get { return (int)((targetTexture != null ? targetTexture.width : Screen.width) * _rect.width); }
        }

        public int pixelHeight
        {
            get { return (int)((targetTexture != null ? targetTexture.height : Screen.height) * _rect.height); }
        }

        Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(_rect.x * w, _rect.y * h, _rect.width * w, _rect.height * h);
            }
        }

        public float aspect
        {
            get
            {
                if (_aspect > 0f)
                    return _aspect;
                int h = pixelHeight;
                return h > 0 ? (float)pixelWidth / h : 1f;
            }
            set { _aspect = value; }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_customProjection)
                    return _projectionMatrix;
                if (orthographic)
                {
                    float halfWidth = _orthographicSize * aspect;
                    return Matrix4x4.Ortho(-halfWidth, halfWidth, -_orthographicSize, _orthographicSize, _nearClipPlane, _farClipPlane);
                }
                return Matrix4x4.Perspective(_fieldOfView, aspect, _nearClipPlane, _farClipPlane);
            }
            set { _projectionMatrix = value; _customProjection = true; }
        }

        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                if (_customWorldToCamera)
                    return _worldToCameraMatrix;
                // The camera looks down -z in its view space, as the engine's does.
                var cameraToWorld = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * cameraToWorld.inverse;
            }
            set { _worldToCameraMatrix = value; _customWorldToCamera = true; }
        }

        public Matrix4x4 cameraToWorldMatrix
        {
            get { return worldToCameraMatrix.inverse; }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint(position);
            Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
            if (clip.w == 0f)
                return new Vector3(0.5f, 0.5f, -view.z);
            return new Vector3((clip.x / clip.w + 1f) * 0.5f, (clip.y / clip.w + 1f) * 0.5f, -view.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            Rect pixels = pixelRect;
            return new Vector3(pixels.x + viewport.x * pixels.width, pixels.y + viewport.y * pixels.height, viewport.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Rect pixels = pixelRect;
            float nx = pixels.width > 0f ? (position.x - pixels.x) / pixels.width * 2f - 1f : 0f;
            float ny = pixels.height > 0f ? (position.y - pixels.y) / pixels.height * 2f - 1f : 0f;
            Matrix4x4 clipToWorld = (projectionMatrix * worldToCameraMatrix).inverse;
            Vector3 near = clipToWorld.MultiplyPoint(new Vector3(nx, ny, -1f));
            Vector3 far = clipToWorld.MultiplyPoint(new Vector3(nx, ny, 1f));
            return new Ray(near, far - near);
        }

        /// <summary>
        /// Both arguments are ignored in this stub and nothing changes. In Unity, the camera later
        /// renders with the given shader in place of each material's shader.
        /// </summary>
        public void SetReplacementShader(Shader shader, string replacementTag)
        {
        }

        public void Render()
        {
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }
}
