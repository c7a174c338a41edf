/*
 * Loads an equipment icon texture from Resources by its id.
 */
using Game.Core.Balance;
using BattleMechs.Client.Message.balance;
using UnityEngine;
using Game.Core;
using GameUI;

namespace GameUI
{
    public class EquipmentUIUtils : MonoBehaviour
    {
        /// <summary>
        /// The path is the icon folder followed by the id, and Resources.Load returns null when no
        /// texture exists there.
        /// </summary>
        public static Texture2D GetIconForWeaponId(string weapoId)
        {
            string resourceFolder = "UI/Icons/ShopEquipmentSprites/";
            Texture2D icon = null;
            string resourceName = resourceFolder + weapoId;
            icon = Resources.Load<Texture2D>(resourceName);

            return icon;
        }

    }
}
