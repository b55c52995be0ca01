// The app is one process-wide Application (static state): its tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
