/// <summary>
/// A crit event with a type and current stage, applied through a CritDamageController.
/// </summary>
public interface ICritEvent{
	CritType type { get; }
    int currentStage { get; }
	void DoCrit(CritDamageController critDamageController);
}
