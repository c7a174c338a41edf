namespace Game.Match.Models
{
	/// <summary>
	/// A free-for-all score entry as the room keeps it in 16 bits: the player's session id in the
	/// high byte, the frag count in the low byte.
	/// </summary>
	public static class FragsSerializer
	{
		public struct FragsData
		{
			public int SessionId;
			public int Count;
		}

		public static FragsData Deserialize(ushort data)
		{
			return new FragsData { SessionId = data >> 8, Count = data & 0xFF };
		}
	}
}
