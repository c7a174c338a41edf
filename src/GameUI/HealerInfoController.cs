/*
 * Forwards an IHealerInfo's healer flag to a HealerInfoView. SetHealerInfo moves the HealerChanged
 * subscription from the old source to the new one and pushes the current value at once, or false
 * when given null. OnDestroy drops whatever subscription remains.
 */
using Game;
using UnityEngine;

namespace GameUI
{
    public class HealerInfoController : MonoBehaviour
    {
        [SerializeField]
        private HealerInfoView _healerInfoView;
        private IHealerInfo _healerInfo;

        public void SetHealerInfo(IHealerInfo healerInfo)
        {
            if (_healerInfo != null)
            {
                _healerInfo.HealerChanged -= OnHealerChanged;
            }

            _healerInfo = healerInfo;

            if (_healerInfo != null)
            {
                _healerInfo.HealerChanged += OnHealerChanged;
                OnHealerChanged(_healerInfo.IsHealer);
            }
            else
            {
                OnHealerChanged(false);
            }
        }

        private void OnDestroy()
        {
            if (_healerInfo != null)
            {
                _healerInfo.HealerChanged -= OnHealerChanged;
            }
        }

        private void OnHealerChanged(bool isHealer)
        {
            _healerInfoView.SetIsHealer(isHealer);
        }
    }
}
