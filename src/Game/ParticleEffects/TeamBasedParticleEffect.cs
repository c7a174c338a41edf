/*
 * Tints a set of particle systems with the friend or enemy color, depending on whether the local
 * team matches the configured team index. Alpha can be driven by camera distance through a curve.
 * Colors and systems are gathered in Awake, and Start applies the team at once or waits for the
 * match's team event. With an empty curve the tint is applied once and the component disables
 * itself; otherwise LateUpdate recolors every frame. Outside a match the component simply
 * disables.
 */
using Game.Match;
using Game.Team;
using GameUI;
using UnityEngine;
using Camera = UnityEngine.Camera;

namespace Game.ParticleEffects
{
    public class TeamBasedParticleEffect : MonoBehaviour
    {
        [SerializeField]
        private int _teamIndex;
        [SerializeField]
        private BattleUIConfig _colorsConfig;
        [SerializeField]
        private GameObject[] _gameObjects;
        [SerializeField]
        private AnimationCurve _alphaByDistance;

        private Color _friendColor;
        private Color _enemyColor;

        private ParticleSystem[] _particleSystems;
        /// <summary>
        /// -1 means no team yet, and LateUpdate does nothing until OnTeamAssigned sets it.
        /// </summary>
        private int _currentTeamIndex = -1;

        private void Awake()
        {
            _friendColor = _colorsConfig.FriendSpawnFXColor;
            _enemyColor = _colorsConfig.EnemySpawnFXColor;

            FindParticleSystems();
            RecalculateCurvesKeys();
        }

        private void Start()
        {
            IMatch match = Match.Match.instance;
            if (match == null)
            {
                // OffMatch 
                enabled = false;
                return;
            }

            Game.Team.Team team = match.team;
            if (team != null)
            {
                OnTeamAssigned(team);
            }
            else
            {
                // OnTeamAssigned removes this subscription itself. OnDestroy removes it if the
                // team never arrived.
                match.TeamAssignedEvent += OnTeamAssigned;
            }
        }

        private void OnDestroy()
        {
            IMatch match = Match.Match.instance;
            if (match != null)
            {
                match.TeamAssignedEvent -= OnTeamAssigned;
            }
        }

        private void LateUpdate()
        {
            if (_currentTeamIndex < 0)
            {
                return;
            }
            
            Transform cameraTransform = UnityEngine.Camera.main.transform;

            for (int i = 0; i < _gameObjects.Length; ++i)
            {
                // An entry is null when its object has no ParticleSystem. This array shares its
                // indices with _gameObjects.
                if (_particleSystems[i] == null)
                {
                    continue;
                }
                float alpha = CalculateAlpha(_gameObjects[i].transform, cameraTransform);
                ParticleSystem.MainModule main = _particleSystems[i].main;
                // Only the start color changes, so particles already emitted keep their previous
                // color.
                if (_currentTeamIndex == _teamIndex)
                {
                    _friendColor.a = alpha;
                    main.startColor = _friendColor;
                }
                else
                {
                    _enemyColor.a = alpha;
                    main.startColor = _enemyColor;
                }
            }
        }

        private void OnTeamAssigned(Game.Team.Team newTeam)
        {
            IMatch match = Match.Match.instance;
            if (match != null)
            {
                match.TeamAssignedEvent -= OnTeamAssigned;
            }

            _currentTeamIndex = newTeam.index;

            // A nonempty curve keeps the component enabled for per-frame updates.
            if (_alphaByDistance.length != 0)
            {
                return;
            }

            // Applies the constant tint once, at alpha 1, before disabling.
            LateUpdate();
            enabled = false;
        }

        private void FindParticleSystems()
        {
            _particleSystems = new ParticleSystem[_gameObjects.Length];
            for (int i = 0; i < _gameObjects.Length; ++i)
            {
                // Each object is activated before its ParticleSystem is fetched.
                _gameObjects[i].SetActive(true);
                _particleSystems[i] = _gameObjects[i].GetComponent<ParticleSystem>();
            }
        }

        private float CalculateAlpha(Transform point, Transform camera)
        {
            if (_alphaByDistance.length == 0)
            {
                return 1;
            }
            // Squared distance, so the curve's time axis is in squared units. A camera 10 units
            // away samples the curve at 100.
            float distance = (camera.position - point.position).sqrMagnitude;
            return _alphaByDistance.Evaluate(distance);
        }

        private void RecalculateCurvesKeys()
        {
            for (int i = 0; i < _alphaByDistance.length; ++i)
            {
                _alphaByDistance.keys[i].time = _alphaByDistance.keys[i].time;
            }
        }
    }
}
