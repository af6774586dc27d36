using Xunit;

// The game keeps its singletons in static state: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
