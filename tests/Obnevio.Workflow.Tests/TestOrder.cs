using Xunit;

// Mono's runtime crashes now and then (SIGSEGV while reading metadata) when several test classes
// first load the library's types and attributes at the same moment: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
