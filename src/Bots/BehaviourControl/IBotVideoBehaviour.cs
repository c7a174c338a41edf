namespace Bots.BehaviourControl
{
	/// <summary>
	/// Marks the behaviour that plays a scripted bot sequence (its nodes and actions sit on the
	/// same object tree).
	/// </summary>
	public interface IBotVideoBehaviour
	{
	}
}
