/*
 * Parameterless signal whose dispatch starts the example scene.
 */
using strange.extensions.signal.impl;

namespace Solvovel.MVCS.Example
{
	public class MvcsExampleStartUpSignal : Signal
	{
	}
}
