// Stand-in for Zenject's helper library ModestTree (namespace ModestTree): the string Join and
// ForEach extensions this code calls.
using System.Collections.Generic;
using System.Linq;

namespace ModestTree
{
	public static class LinqExtensions
	{
		public static string Join(this IEnumerable<string> values, string separator)
		{
			return string.Join(separator, values.ToArray());
		}

		public static void ForEach<T>(this IEnumerable<T> values, System.Action<T> action)
		{
			foreach (var value in values)
			{
				action(value);
			}
		}
	}
}
