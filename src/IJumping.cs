/// <summary>
/// A single action that makes the implementer jump.
/// </summary>
public interface IJumping
{
	void Jump();
}
