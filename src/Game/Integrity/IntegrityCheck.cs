/*
 * Exposes the native signature check result, unchanged, as IsGenuine.
 */
using Game.Diagnostics;

namespace Game.Integrity
{
	public static class IntegrityCheck
	{
		public static bool IsGenuine()
		{
			return NativeUtils.GetSignature();
		}
	}
}
