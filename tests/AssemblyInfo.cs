// The engine stand-in's loop and scenes are static, as the engine's are: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
