namespace TeltaTia.ClusterManager
{
    /// <summary>
    /// The State numbers of MSCluster_Resource. StateUnknown and Unknown share -1.
    /// </summary>
    public enum StateResources
    {
        StateUnknown = -1,
        Unknown = -1,
        Inherited = 0,
        Initializing = 1,
        Online = 2,
        Offline = 3,
        Failed = 4,
        Pending = 128,
        OnlinePending = 129,
        OfflinePending = 130
    }
}
