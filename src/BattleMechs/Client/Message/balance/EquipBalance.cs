/*
 * Balance values for one equipment type at a given level and rank: shot and reload timing, reload
 * ammo, acceleration and its delays, area and per-particle damage, particles per shot, shield hit
 * points and regen, heal limit, impact type, a flag bitmask and UI strings.
 */
namespace BattleMechs.Client.Message.balance
{
    public class EquipBalance
    {
        public double Acceleration;
        public double AccelerationDelay;
        public double AccelerationDisableDelay;
        public float Aoe;
        public float DamagePerParticle;
        public string DamageUI;
        public string Description;
        public int DisplayLevel;
        public int FlagBitmask;
        public double HealLimitFactor;
        public int ImpactType;
        public int Level;
        public string Name;
        public int ParticlesPerShot;
        public int Rank;
        public double ReloadAmmo;
        public double ReloadInterval;
        public string ReloadUI;
        public long ShieldHp;
        public float ShieldRegen;
        public double ShotInterval;
        public string TypeId;
        public string UpgradeType;
    }
}
