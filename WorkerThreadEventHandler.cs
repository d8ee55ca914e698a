namespace TeltaTia
{
    /// <summary>
    /// Raised by a WorkerThread when it starts, completes or is stopped.
    /// </summary>
    public delegate void WorkerThreadEventHandler(WorkerThread workerThread);
}
