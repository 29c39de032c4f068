using Xunit;

// The engine stand-in keeps one global scene and frame loop: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
