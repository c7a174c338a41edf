/*
 * Shows the time passed to SetServerEndTime as a seconds string in the #timer text, rewritten
 * every frame and clamped so that negative values show as zero.
 */
using Solvovel.App.Components.Links.Common;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Chest.Widgets
{
    public class TimerWidget : Widget
    {
        private float _time;
        
        private Text Timer {
            get {
                return _.GetComponent<Text>("#timer");
            }
        }

        private void Update() {
            Timer.TrySetText(UIUtils.GetStringForSeconds(Mathf.Max(_time, 0f)));
        }

        private void Start() {
            // SetRoot runs here, on Start, before Timer is looked up through the root.
            SetRoot();
        }

        public void SetServerEndTime(float time) {
            _time = time;
        }
    }
}
