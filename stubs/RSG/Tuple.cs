// Stand-in for RSG promises (namespace RSG): the pair type RSG.Tuple<T1, T2> that this code builds.
namespace RSG
{
	public class Tuple<T1, T2>
	{
		public Tuple(T1 item1, T2 item2)
		{
			Item1 = item1;
			Item2 = item2;
		}

		public T1 Item1 { get; private set; }

		public T2 Item2 { get; private set; }
	}
}
