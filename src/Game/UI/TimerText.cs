/*
 * Countdown text that shows its integer value through UIUtils.GetStringForSeconds, with the second
 * argument false.
 */
namespace Game.UI
{
	public class TimerText : CountdownText
	{
		protected override void UpdateText(int value)
		{
			UpdateText(UIUtils.GetStringForSeconds(value, false));
		}
	}
}
