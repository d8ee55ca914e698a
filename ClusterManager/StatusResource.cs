namespace TeltaTia.ClusterManager
{
    /// <summary>
    /// The Status texts of the cluster WMI classes ("OK", "Degraded", "Pred Fail", ...).
    /// </summary>
    public enum StatusResource
    {
        Unknown = -1,
        OK = 0,
        Error = 1,
        Degraded = 2,
        PredFail = 3,
        Starting = 4,
        Stopping = 5,
        Service = 6,
        Stressed = 7,
        NonRecover = 8,
        NoContact = 9,
        LostComm = 10
    }
}
