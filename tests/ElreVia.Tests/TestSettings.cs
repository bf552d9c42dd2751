using Xunit;

// The parts share one engine, one object manager and the settings files of the process, as in
// the IDE: test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
