/*
 * Applies mesh deformation in stages as an actor loses health. The configured thresholds are
 * fractions of max HP and are scaled once in Start. _deformationHP holds the current threshold,
 * and every HP change deforms one section per threshold crossed, moving to the next threshold
 * after each step until the thresholds run out. OnEnable and OnDisable add and remove the HP
 * subscription only after Start has run.
 */
using Game.Damage;
using Game.MeshTools;
using UnityEngine;

namespace Game.ActorTools
{
    [AddComponentMenu("Game/Actor/Damage Deformation Controller")]
    public class DamageDeformationController : MonoBehaviour
    {
        private float _deformationHP;

        /// <summary>
        /// Stays -1 until Start runs, and OnEnable and OnDisable skip their work while it is
        /// negative. Unity calls the first OnEnable before Start, so Start's subscription is the
        /// only one at first.
        /// </summary>
        private int _nextDeformationStageIndex = -1;
        [SerializeField]
        private float[] _deformationsHealth;
        [SerializeField]
        private DeformationController _deformationController;
        [SerializeField]
        private int _deformationSectionCount;
        [SerializeField]
        private MonoBehaviour _damageControllerComponent;

        private void Start()
        {
            IDamageController damageController = _damageControllerComponent as IDamageController;
            if (damageController != null)
            {
                // Turns each fraction into an HP value in place; for example, 0.75 with a maxHP of
                // 200 becomes 150.
                for (int i = 0, n = _deformationsHealth.Length; i < n; ++i)
                    _deformationsHealth[i] *= damageController.maxHP;

                if (_deformationController == null)
                {
                    _deformationController = GetComponentInChildren<DeformationController>();
                    if (_deformationController != null)
                        _deformationSectionCount = _deformationController.sectionCount;
                }
                else if (_deformationController.sectionCount < _deformationSectionCount)
                    _deformationSectionCount = _deformationController.sectionCount;

                _nextDeformationStageIndex = 0;
                NextDeformationStage();

                damageController.HPChangedEvent += OnDamage;
            }
        }

        private void OnEnable()
        {
            if (0 <= _nextDeformationStageIndex)
            {
                NextDeformationStage();

                if (_deformationController != null && _deformationController.sectionCount < _deformationSectionCount)
                    _deformationSectionCount = _deformationController.sectionCount;

                if (_damageControllerComponent != null)
                {
                    IDamageController damageController = _damageControllerComponent as IDamageController;
                    if (damageController != null)
                        damageController.HPChangedEvent += OnDamage;
                }
            }
        }

        private void OnDisable()
        {
            if (0 <= _nextDeformationStageIndex && _damageControllerComponent != null)
            {
                IDamageController damageController = _damageControllerComponent as IDamageController;
                if (damageController != null)
                    damageController.HPChangedEvent -= OnDamage;
            }
        }

        private void OnDamage(
            IDamageController damageController,
            DamageInfo damageInfo)
        {
            float hp = damageController.hp;
            // Nothing deforms once HP reaches zero. Example with thresholds 150 and 100: Start
            // sets the threshold to 150. A hit down to 90 deforms twice, first moving the
            // threshold to 100 and then to 0 because the list is exhausted, which ends the loop.
            if (0.0f < hp)
            {
                while (hp < _deformationHP)
                    Deform();
            }
        }

        private void Deform()
        {
            if (0 < _deformationSectionCount)
            {
                // Starts at a random section and walks forward, wrapping to 0, until it finds a
                // section whose min point plus one is below its max point. After a full circle
                // with no such section, nothing deforms.
                int sectionIndex = UnityEngine.Random.Range(0, _deformationSectionCount);
                int section = sectionIndex;
                for (; ; )
                {
                    int minPoint, maxPoint;
                    _deformationController.GetSectionDeformationInfo(section, out minPoint, out maxPoint);
                    ++minPoint;
                    if (minPoint < maxPoint)
                    {
                        _deformationController.Deform(section, minPoint);
                        break;
                    }

                    if (_deformationSectionCount <= ++section)
                        section = 0;

                    if (section == sectionIndex)
                        break;
                }
            }

            // The stage advances even when no section could be deformed, so the while loop in
            // OnDamage still ends.
            NextDeformationStage();
        }

        private void NextDeformationStage()
        {
            // Past the last threshold the value is 0, which no positive HP is below.
            if (_nextDeformationStageIndex < _deformationsHealth.Length)
                _deformationHP = _deformationsHealth[_nextDeformationStageIndex++];
            else
                _deformationHP = 0.0f;
        }
    }
}
