namespace TeltaTia
{
    /// <summary>
    /// The kind of operation a worker thread performs: a single run or a timer.
    /// </summary>
    public enum WorkerThreadType
    {
        Worker,
        Timer
    }
}
