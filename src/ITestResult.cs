/*
 * Read-only view of a test run's outcome: state, messages, logs, naming, timing, stack trace and
 * flags.
 */
using UnityTest;

public interface ITestResult
{
	TestResultState ResultState { get; }
	string Message { get; }
	string Logs { get; }
	bool Executed { get; }
	string Name { get; }
	string FullName { get; }
	string Id { get; }
	bool IsSuccess { get; }
	double Duration { get; }
	string StackTrace { get; }
	bool IsIgnored { get; }
}
