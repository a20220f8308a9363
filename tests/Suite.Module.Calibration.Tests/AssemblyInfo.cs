using Xunit;

// The tests share the program's one infrastructure and its current experiment, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
