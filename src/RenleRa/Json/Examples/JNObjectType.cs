/*
 * Two object kinds, a base class and a subclass, for the JSON examples.
 */
using JsonFx.Json;

namespace RenleRa.Json.Examples
{
	public enum JNObjectType
	{
		BaseClass,
		SubClass
	}
}
