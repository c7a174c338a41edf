// Stand-in for SimpleJson (namespace SimpleJson): this code imports the namespace without calling
// any of it. A namespace of a referenced assembly only exists if it holds a type, so it holds this
// one internal marker type.
namespace SimpleJson
{
	internal static class NamespaceMarker
	{
	}
}
