/*
 * A single buff icon in the battle buffs block. Create loads the element prefab, gets this
 * component from it, and sets the icon from the buff id. The caller is responsible for giving the
 * new element a parent.
 */
using UnityEngine;

namespace MVCS.View.Buffs
{
    public class BattleBuffElement : MonoBehaviour
    {
        [SerializeField] private ChangeIconById _icon;
        private const string ElementPrefabPath = "UI/Popups/Buffs/BattleBuffElement";

        public static BattleBuffElement Create(string buffId)
        {
            var view = UIUtils.InstantinateElement(ElementPrefabPath).GetComponent<BattleBuffElement>();
            view.SetBuffId(buffId);
            return view;
        }

        private void SetBuffId(string buffId)
        {
            // The buff id and the icon's game object are handed to ChangeOrDisable. This element
            // keeps no other state.
            ChangeIconById.ChangeOrDisable(buffId, _icon.gameObject);
        }
    }
}
