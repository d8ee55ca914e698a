using System;

namespace TeltaTia.ClusterManager
{
    /// <summary>
    /// The error ClusterManager and the cluster wrappers throw; WMI failures come as its inner
    /// exception.
    /// </summary>
    public class ClusterManagerException : Exception
    {
        public ClusterManagerException(string message)
            : base(message)
        {
        }

        public ClusterManagerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
