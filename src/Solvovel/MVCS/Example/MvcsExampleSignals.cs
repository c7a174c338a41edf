/*
 * Signal types for the example: a string message and a parameterless request.
 */
using strange.extensions.signal.impl;

namespace Solvovel.MVCS.Example
{
	public class MvcsExampleSmthingHappendSignal : Signal<string>
	{
	}

	public class MvcsExampleAskWhatsUpSignal : Signal
	{
	}
}
