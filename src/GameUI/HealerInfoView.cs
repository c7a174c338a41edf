/*
 * Passes the healer flag to the serialized BoolViewDelegate array through SetBool.
 */
using GameUI.Tools.BoolViewDelegates;
using UnityEngine;

namespace GameUI
{
    public class HealerInfoView : MonoBehaviour {
        [SerializeField]
        private BoolViewDelegate[] _isHealerViewDelegates;

        public void SetIsHealer(bool isHealer)
        {
            _isHealerViewDelegates.SetBool(isHealer);
        }
    }
}
