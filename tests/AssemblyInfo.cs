using Xunit;

// The Unity stand-in keeps one world (objects, frame loop) and the Locator one registry: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
