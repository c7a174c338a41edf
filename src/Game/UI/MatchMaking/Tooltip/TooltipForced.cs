/*
 * Holds one Tooltip assigned in the inspector and exposes it read-only.
 */
using UnityEngine;

namespace Game.UI.MatchMaking.Tooltip
{
    public class TooltipForced : MonoBehaviour
    {
        [SerializeField]
        private Tooltip _tooltipToShow;

        public Tooltip TooltipToShow
        {
            get { return _tooltipToShow; }
        }
    }
}
