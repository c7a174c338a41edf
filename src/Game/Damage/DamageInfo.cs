namespace Game.Damage
{
    /// <summary>
    /// Информация о совершенном уроне.
    /// </summary>
    public class DamageInfo
    {
        /// <summary>
        /// Урон в float.
        /// </summary>
        public float damage;

        /// <summary>
        /// Источник урона.
        /// </summary>
        public object causer;

        /// <summary>
        /// Set by the server path; it stays 0 when the parameterless constructor is used.
        /// </summary>
        public int serverShotTime;

        public float distance;

        public DamageInfo()
        {
        }

        /// <summary>
        /// serverShotTime is left at 0 by this constructor.
        /// </summary>
        public DamageInfo(float damage, object causer, float distance)
        {
            this.damage = damage;
            this.causer = causer;
            this.distance = distance;
        }
    }
}
