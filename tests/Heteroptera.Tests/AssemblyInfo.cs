// The components share Rhino's active document, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
