using Xunit;

// The engine's services are process-wide: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
