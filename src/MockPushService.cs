/*
 * Push service whose registration only opens the settings popup; initialization, token fetching
 * and notification checks do nothing.
 */
using GameUI;

public class MockPushService : AbstractPushService
{
	private const string PushTextSettingsTag = "special/push_text_settings";
	private const string PushSettingsTag = "special/push_settings";

	protected override void Init()
	{
	}

	public override void Register(bool manual)
	{
		OpenSettingsPopup.Create();
	}

	protected override void FetchToken()
	{
	}

	protected override void CheckNotifications()
	{
	}
}
