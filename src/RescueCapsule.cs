/*
 * Launches a capsule effect made of one particle at a given position and can float the actor's
 * name over it on the gameplay canvas. Activate plays the launch effect and emits one particle. It
 * then moves the name label under the canvas and tints it with the friend or enemy color. Each
 * frame, Update projects that particle through the camera into canvas coordinates to place the
 * label. When the particle is gone, Update puts the label back under this object and deactivates
 * it. A null _camera tells Update to skip the label work.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Actor;
using Game.Camera;
using Game.ObjectCache;
using Game.ParticleEffects;
using Game.Team;
using GameUI;

public class RescueCapsule : CachedObject
{
    [SerializeField] private ParticleHitEffectConfig _launchEffectConfig;
    [SerializeField] private ParticleSystem _particleSystem;
    [SerializeField] private Vector3 _offsetFromParticle;
    [SerializeField] private float _textZ;
    [SerializeField] private Transform _textTransform;
    [SerializeField] private Text _text;
    [SerializeField] private BattleUIConfig _config;

    private UnityEngine.Camera _camera;
    /// <summary>
    /// This mirrors the label's active state, so SetActive is called only when visibility actually
    /// changes.
    /// </summary>
    private bool _isVisisble;
    /// <summary>
    /// The canvas rect is captured at activation; Update maps viewport 0..1 onto it.
    /// </summary>
    private Rect _canvasRect;

    public void Activate(Vector3 pos, IActor actor, bool isFriend)
    {
        if (_launchEffectConfig != null)
        {
            _launchEffectConfig.Require();
            var dir = Vector3.up;
            // Emit takes its arguments by ref, which is why pos and a local dir are passed.
            _launchEffectConfig.Emit(ref pos, ref dir);
        }

        if (_particleSystem == null)
        {
            _particleSystem = GetComponent<ParticleSystem>();
            if (_particleSystem == null)
            {
                // Without a particle system there is nothing to follow, so the object deactivates
                // at once.
                Deactivate();
                return;
            }
        }

        Activate();
        transform.position = pos;
        _particleSystem.Emit(1);

        if (_textTransform != null)
        {
            Canvas canvas = CanvasGameplayUIProvider.instance;
            if (canvas != null)
            {
                if (_text == null)
                {
                    _text = _textTransform.GetComponent<Text>();
                }

                if (_text != null)
                {
                    Transform trCanvas = canvas.transform;
                    // With worldPositionStays false the label keeps its local values, so the
                    // localPosition set in Update is in canvas space.
                    _textTransform.SetParent(trCanvas, false);

                    _canvasRect = (trCanvas as RectTransform).rect;
                    _text.color = isFriend ? _config.FriendColor : _config.EnemyColor;
                    _text.text = actor.name;
                    // The label starts hidden; Update shows it on the first frame the particle is
                    // in front of the camera.
                    _textTransform.gameObject.SetActive(_isVisisble = false);

                    _camera = CameraController.instance.camera;
                    return;
                }
            }
        }

        // This is reached when the label, its Text or the canvas is missing; a null camera makes
        // Update skip label positioning.
        _camera = null;
    }

    /// <summary>
    /// A one-slot buffer shared by all instances; each Update reads it right after GetParticles
    /// fills it, so only the first particle is tracked.
    /// </summary>
    private static ParticleSystem.Particle[] _particles = new ParticleSystem.Particle[1];

    private void Update()
    {
        // No live particle means the capsule is finished. The label returns under this object
        // before deactivation so that it does not stay on the canvas.
        if (_particleSystem.GetParticles(_particles) < 1)
        {
            if (_textTransform != null)
            {
                _textTransform.SetParent(transform, false);
            }

            Deactivate();
        }
        else if (_camera != null)
        {
            Vector3 viewportPos = _camera.WorldToViewportPoint(_particles[0].position + _offsetFromParticle);
            // A negative z means the point is behind the camera.
            if (viewportPos.z < 0f)
            {
                if (_isVisisble)
                {
                    _textTransform.gameObject.SetActive(_isVisisble = false);
                }
            }
            else
            {
                // For example, a rect with x=-400 and width=800 maps viewport x 0.75 to -400 +
                // 0.75 × 800 = 200.
                viewportPos.x = _canvasRect.x + viewportPos.x * _canvasRect.width;
                viewportPos.y = _canvasRect.y + viewportPos.y * _canvasRect.height;
                viewportPos.z = _textZ;
                _textTransform.localPosition = viewportPos;
                
                if (!_isVisisble)
                {
                    _textTransform.gameObject.SetActive(_isVisisble = true);
                }
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _launchEffectConfig = null;
        _particleSystem = null;
        _camera = null;
        _textTransform = null;
        _text = null;
    }
}
