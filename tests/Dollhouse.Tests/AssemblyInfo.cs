// The stand-in engine is one static world: the tests take turns on it.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
