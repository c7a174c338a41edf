/*
 * Mutator contract to check, apply and remove a modification, plus delegate types for allow checks
 * and value changes.
 */
namespace Game.Mutator
{
	public delegate bool ModificationAllowedDelegate();

	public delegate void ModifyValueDelegate(float value);

	public delegate float ModifyValueReturnDeltaDelegate();

	public interface IMutator
	{
		bool ModificationAllowed();
		void ApplyModification();
		void RemoveModification();
	}
}
