using Xunit;

// The SDK keeps process-wide state (the serializer's type map, the UDP channels), so tests run
// one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
