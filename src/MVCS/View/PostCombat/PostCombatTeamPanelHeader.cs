/*
 * Holds the column headers of a post-combat team table and lets a caller switch each one on or
 * off. Each method forwards its flag to one serialized object through TrySetActive, so the
 * header's kills, capture score, reward, captured points and enemy label columns can be toggled
 * independently.
 */
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace MVCS.View.PostCombat
{
    public class PostCombatTeamPanelHeader : MonoBehaviour
    {
        [SerializeField] private GameObject _killsPanel;
        [SerializeField] private GameObject _captureScorePanel;
        [SerializeField] private GameObject _rewardPanel;
        [SerializeField] private GameObject _capturedPointsPanel;
        [SerializeField] private GameObject _enemyActorLabel;
        
        public void SetKillsPanelActive(bool active)
        {
            _killsPanel.TrySetActive(active);
        }
        
        public void SetCaptureScorePanelActive(bool active)
        {
            _captureScorePanel.TrySetActive(active);
        }
        
        public void SetRewardPanelActive(bool active)
        {
            _rewardPanel.TrySetActive(active);
        }
        
        public void SetCapturedPointsPanelActive(bool active)
        {
            _capturedPointsPanel.TrySetActive(active);
        }
        
        public void SetEnemyActorLabelActive(bool active)
        {
            _enemyActorLabel.TrySetActive(active);
        }
    }
}
