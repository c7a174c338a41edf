/*
 * Holds the tutorial-enabled flag and the platoon threshold from the last garage message applied.
 * Both keep their defaults, false and 0, until Apply runs.
 */
using BattleMechs.Client.Message;
using Game.Network;

public static class TutorialQuestsConfig
{
	private static int _platoonAvailableSince;
	private static bool _isTutorialEnabled;

	public static int platoonAvailableSince
	{
		get { return _platoonAvailableSince; }
	}

	public static bool isTutorialEnabled
	{
		get { return _isTutorialEnabled; }
	}


	public static void Apply(GarageMessage message)
	{
		_isTutorialEnabled = message.customParamsMessage.tutorialQuestsEnabled;
		_platoonAvailableSince = message.customParamsMessage.platoonAvailableSince;
		
	}
}
