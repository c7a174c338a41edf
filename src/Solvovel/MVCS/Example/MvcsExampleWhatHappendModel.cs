/*
 * Hands out canned messages in rotation through the SmthingHappend signal.
 */
using System.Collections.Generic;
using Zenject;

namespace Solvovel.MVCS.Example
{
	public class MvcsExampleWhatHappendModel
	{
		[Inject]
		private MvcsExampleSmthingHappendSignal _onSmthingHappend;

		private int _index;
		private List<string> _happends = new List<string>
		{
			"Static fields is new IoC",
			"Hi penetration architecture is good",
			"Glasses make you awesome"
		};

		/// <summary>
		/// Wraps before reading: after the three messages at indexes 0, 1 and 2, the fourth call
		/// resets _index to 0 and repeats the first message.
		/// </summary>
		public void WhatsUp()
		{
			if (_index >= _happends.Count)
			{
				_index = 0;
			}
			_onSmthingHappend.Dispatch(_happends[_index]);
			_index++;
		}
	}
}
