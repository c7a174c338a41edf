// Stand-in for outside libraries whose namespaces this code imports without using anything from
// them: DOTween (DG.Tweening), I2 Localization (I2.Loc), UI Widgets (UIWidgets), the Upsight SDK
// (UpsightSDK.Ads) and Battlehub utilities (Battlehub.Utils). A namespace of a referenced assembly
// only exists if it holds a type, so each holds one internal marker type and nothing else.
// Unity Test Tools (UnityTest) is here too: ITestResult names its TestResultState type and nothing
// uses a value of it, so it is an enum without members.
namespace DG.Tweening
{
	internal static class NamespaceMarker
	{
	}
}

namespace I2.Loc
{
	internal static class NamespaceMarker
	{
	}
}

namespace UIWidgets
{
	internal static class NamespaceMarker
	{
	}
}

namespace UpsightSDK.Ads
{
	internal static class NamespaceMarker
	{
	}
}

namespace Battlehub.Utils
{
	internal static class NamespaceMarker
	{
	}
}

namespace UnityTest
{
	public enum TestResultState
	{
	}
}
