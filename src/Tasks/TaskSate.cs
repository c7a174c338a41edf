namespace Tasks
{
	/// <summary>Where a task is in its lifecycle (see BaseTask).</summary>
	public enum TaskSate
	{
		Idle,
		Started,
		Finish,
		Break
	}
}
