using ProtoBuf;

namespace BattleMechs.Client.Api
{
	/// <summary>
	/// A page of a server list: the items from Start to End.
	/// </summary>
	[ProtoContract]
	public class Window
	{
		public Window()
		{
		}

		public Window(int start, int end)
		{
			Start = start;
			End = end;
		}

		[ProtoMember(1)]
		public int Start { get; set; }
		[ProtoMember(2)]
		public int End { get; set; }
	}
}
