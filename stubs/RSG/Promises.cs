// Stand-in for RSG promises: the namespace RSG.Promises, which this code imports without using any
// of its members. A namespace of a referenced assembly only exists if it holds a type, so it holds
// this one internal marker type.
namespace RSG.Promises
{
	internal static class NamespaceMarker
	{
	}
}
