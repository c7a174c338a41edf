using System;
using System.Collections.Generic;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.balance;
using Game.Core;
using Game.Equipment;
using UnityEngine;

namespace Game.Utils
{
    /// <summary>
    /// Rank (promotion) presentation of mechs and equipment: every rank has its colour, names are
    /// shown in the colour of their rank, and a promotion's bonus is the rise of the item's main
    /// stat between the top levels of two ranks.
    /// </summary>
    public static class PromotionUtils
    {
        /// <summary>
        /// Colours by rank, from the starting rank up; ranks past the table take its last colour.
        /// </summary>
        private static readonly Color32[] RankColors =
        {
            new Color32(255, 255, 255, 255),
            new Color32(75, 204, 92, 255),
            new Color32(126, 202, 255, 255),
            new Color32(190, 120, 255, 255),
            new Color32(255, 180, 0, 255)
        };

        private const string BonusFormat = "+{0}%";

        public static bool IsItemPromotionEnabled
        {
            get { return true; }
        }

        public static Color32 GetLevelColor32(int rank)
        {
            return RankColors[Mathf.Clamp(rank, 0, RankColors.Length - 1)];
        }

        public static string GetRankNameColorizedString(int rank, string name)
        {
            return FontColor.GetText(name, UIUtils.ColorToHex(GetLevelColor32(rank)));
        }

        /// <summary>
        /// A battle equipment instance carries no rank, so its name takes the starting rank's colour.
        /// </summary>
        public static string GetEquipmentColorizedName(IEquipment equipment)
        {
            return GetRankNameColorizedString(0, equipment.equipmentName);
        }

        /// <summary>
        /// The name of the item at the given level and rank, in its rank's colour; the bare type id
        /// when the balance has no such entry.
        /// </summary>
        public static string GetRecomendationRankColor(UpgradeType type, string typeId, int level, int rank)
        {
            string name = null;
            if (IsEquipment(type))
            {
                var found = ApplicationContext.ServerBalanceService.GetEquipDataByPredicate(b => b.TypeId == typeId && b.Level == level && b.Rank == rank);
                name = found.Count > 0 ? found[0].Name : null;
            }
            else
            {
                var found = ApplicationContext.ServerBalanceService.GetMechDataByPredicate(b => b.TypeId == typeId && b.Level == level && b.Rank == rank);
                name = found.Count > 0 ? found[0].Name : null;
            }
            return GetRankNameColorizedString(rank, string.IsNullOrEmpty(name) ? typeId : name);
        }

        /// <summary>
        /// The rise of health points, e.g. 1000 to 1250 gives "+25%".
        /// </summary>
        public static string GetMechBonus(MechBalance current, MechBalance next)
        {
            return GetBonus(current.HealthPoints, next.HealthPoints);
        }

        /// <summary>
        /// The rise of damage per shot, or of shield points for a shield.
        /// </summary>
        public static string GetEquipBonus(EquipBalance current, EquipBalance next)
        {
            if (current.ShieldHp > 0 || next.ShieldHp > 0)
            {
                return GetBonus(current.ShieldHp, next.ShieldHp);
            }
            return GetBonus(current.DamagePerParticle * current.ParticlesPerShot, next.DamagePerParticle * next.ParticlesPerShot);
        }

        private static string GetBonus(double current, double next)
        {
            int percent = current > 0 ? (int)System.Math.Round((next - current) * 100.0 / current) : 0;
            return string.Format(BonusFormat, percent);
        }

        private static bool IsEquipment(UpgradeType type)
        {
            return type == UpgradeType.EQUIPMENT || type == UpgradeType.Equipment || type == UpgradeType.equipment;
        }
    }
}
