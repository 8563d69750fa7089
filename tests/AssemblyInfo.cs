using Xunit;

// The stand-in engine loop and its object registry are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
