/*
 * Collects named parameters for one analytics event and sends them to AppMetr on Track.
 */
using Appmetr.Unity;
using System.Collections.Generic;

namespace GameUI.Analytics
{
	public class AnalitycsBuilder
	{
		private string _eventId;
		private Dictionary<string, object> _params = new Dictionary<string, object>();
		
		public AnalitycsBuilder(string eventId)
		{
			_eventId = eventId;
		}

		public AnalitycsBuilder AddParam(string name, object value)
		{
			// Dictionary.Add throws ArgumentException when the same name is added twice.
			_params.Add(name, value);
			return this;
		}

		/// <summary>
		/// Without the APPMETR_ENABLED symbol, calls to Track are removed at compile time.
		/// </summary>
		[System.Diagnostics.Conditional("APPMETR_ENABLED")]
		public void Track()
		{
			AppMetr.TrackEvent(_eventId, _params);
		}
	}
}
