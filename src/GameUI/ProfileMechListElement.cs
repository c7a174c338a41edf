/*
 * Fills one profile row from a MechViewMessage. It keeps the message in Mech, names the mech
 * through a MechFullInfo built from its type, level, rank and skin, shows the level and renders
 * the mech.
 */
using BattleMechs.Client.Message;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    /// <summary>
    /// A mech of a player's profile: its picture with its equipment, its name and level.
    /// </summary>
    public class ProfileMechListElement : MonoBehaviour
    {
        [SerializeField] private EquipmentRenderer _mechRenderer;
        [SerializeField] private Text _nameLabel;
        [SerializeField] private Text _levelLabel;

        public MechViewMessage Mech { get; private set; }

        public void Setup(MechViewMessage mech)
        {
            Mech = mech;

            // Each label and the renderer are optional; a missing one is skipped.
            if (_nameLabel != null)
            {
                _nameLabel.text = new MechFullInfo(mech.typeId, mech.level, mech.rank, mech.skin).Name;
            }

            if (_levelLabel != null)
            {
                _levelLabel.text = mech.level.ToString();
            }

            if (_mechRenderer != null)
            {
                _mechRenderer.RenderMechView(mech);
            }
        }
    }
}
