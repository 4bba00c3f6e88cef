using Xunit;

// The Unity stand-in's scene and time are process-wide, as in the engine: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
