// Stand-in for Fabric Crashlytics (namespace Fabric.Crashlytics): accepts every call and drops
// what it is given.
namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		public static void Log(string message)
		{
		}

		public static void SetKeyValue(string key, string value)
		{
		}

		public static void SetUserIdentifier(string identifier)
		{
		}

		public static void SetUserName(string name)
		{
		}
	}
}
