using Xunit;

// The library keeps static state (settings, cache), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
