using Xunit;

// The engine stand-in is one static world, as in a Unity player: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
