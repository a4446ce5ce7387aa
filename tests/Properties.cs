// Windows Forms under Mono runs one message loop at a time: the forms' tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
