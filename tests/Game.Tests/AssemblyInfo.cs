// The engine stand-in keeps its state in statics: test collections don't run in parallel.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
