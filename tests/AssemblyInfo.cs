// The engine stand-in is global, so tests must not run at the same time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
