/// <summary>
/// A single setup method that implementers run once for their initial state.
/// </summary>
public interface IInitialSetup 
{
	void InitialSetup();
}
