namespace TeltaTia
{
    /// <summary>
    /// The life cycle of a WorkerThread, as WorkerThread.Status reports it.
    /// </summary>
    public enum WorkerThreadStatus
    {
        None,
        Queued,
        ManuallyStarted,
        Running,
        Stopping,
        Stopped,
        Cancelled,
        Aborted,
        Completed
    }
}
