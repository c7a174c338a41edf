namespace Game.Mutator
{
	public static class UtilsMutator
	{
		/// <summary>
		/// Raises (or lowers) a value by a whole percentage: 10 at +20 gives 12.
		/// </summary>
		public static float CalculateMutator(float value, int percent)
		{
			return value * (100 + percent) / 100f;
		}
	}
}
