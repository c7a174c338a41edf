// Stand-in for frame8's Optimized ScrollView Adapter: the namespaces this code imports without
// using anything from them. A namespace of a referenced assembly only exists if it holds a type,
// so each holds one internal marker type.
namespace frame8.Logic.Misc.Other.Extensions
{
	internal static class NamespaceMarker
	{
	}
}

namespace frame8.Logic.Misc.Visual.UI
{
	internal static class NamespaceMarker
	{
	}
}

namespace frame8.Logic.Misc.Visual.UI.MyScrollViewAdapter
{
	internal static class NamespaceMarker
	{
	}
}
