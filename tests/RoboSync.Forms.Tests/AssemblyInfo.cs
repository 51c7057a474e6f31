using Xunit;

// Settings and the WinForms windows are static, process-wide state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
