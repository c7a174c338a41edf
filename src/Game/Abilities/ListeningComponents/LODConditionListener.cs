/*
 * Turns its condition on when the controller's current level of detail compares true against a
 * fixed number under the chosen rule.
 */
using Game.LOD;
using Game.Utils;
using UnityEngine;

namespace Game.Abilities.ListeningComponents
{
    public class LODConditionListener : ConditionListener
    {
        [SerializeField] private LODController _lodController;
        [SerializeField] private int _compareTo;
        [SerializeField] private ComparisonUtils.ComparisonRule _comparisonRule;

        private void OnEnable()
        {
            if (_lodController != null)
            {
                _lodController.LODChangedEvent += OnLodChanged;
                // Evaluates the current level right away; the handler reads only the new level.
                OnLodChanged(_lodController.lod, 0, false);
            }
        }

        private void OnDisable()
        {
            if (_lodController != null)
            {
                _lodController.LODChangedEvent -= OnLodChanged;
            }
        }

        private void OnLodChanged(int newLOD, int oldLOD, bool isVisible)
        {
            var result = ComparisonUtils.Compare(newLOD, _compareTo, _comparisonRule);
            ChangeState(result);
        }
    }
}
