namespace Game.ActorNetwork
{
	/// <summary>
	/// Packs one attacker's accumulated damage into a long for the damage event, lowest bits
	/// first: weapon index (3 bits), owner (6), flags (3), hit count (8), distance (12), shot time
	/// (12) and the damage, rounded up, in the top 20 bits. Larger values are cut to their field.
	/// </summary>
	public static class DamageSerializationV3
	{
		private const int WeaponBits = 3;
		private const int OwnerBits = 6;
		private const int FlagsBits = 3;
		private const int HitsBits = 8;
		private const int DistanceBits = 12;
		private const int TimeBits = 12;
		private const int DamageBits = 20;

		private const int OwnerShift = WeaponBits;
		private const int FlagsShift = OwnerShift + OwnerBits;
		private const int HitsShift = FlagsShift + FlagsBits;
		private const int DistanceShift = HitsShift + HitsBits;
		private const int TimeShift = DistanceShift + DistanceBits;
		private const int DamageShift = TimeShift + TimeBits;

		public static long Serialize(float damage, int timeStamp, short distance, byte hitsCount, byte flags, int owner, int weaponIndex)
		{
			long damageValue = (long)System.Math.Ceiling(damage);
			if (damageValue < 0)
				damageValue = 0;
			long maxDamage = (1L << DamageBits) - 1;
			if (damageValue > maxDamage)
				damageValue = maxDamage;

			return Field(weaponIndex, WeaponBits, 0)
				| Field(owner, OwnerBits, OwnerShift)
				| Field(flags, FlagsBits, FlagsShift)
				| Field(hitsCount, HitsBits, HitsShift)
				| Field(distance < 0 ? 0 : distance, DistanceBits, DistanceShift)
				| Field(timeStamp, TimeBits, TimeShift)
				| (damageValue << DamageShift);
		}

		private static long Field(long value, int bits, int shift)
		{
			return (value & ((1L << bits) - 1)) << shift;
		}
	}
}
