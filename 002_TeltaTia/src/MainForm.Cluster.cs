using System;

namespace TeltaTia
{
    /// <summary>
    /// The failover cluster this machine belongs to, if any.
    /// </summary>
    public partial class MainForm
    {
        public const string strGetAccountInClusterMode = "In cluster mode the service must log on with a domain account that exists on every node of the cluster. Please enter that account.";

        /// <summary>
        /// Null when this machine is not a node of a cluster.
        /// </summary>
        public ClusterManager.ClusterManager ClusterManager { get; private set; }

        public bool RegisterServicesAsClusterResource
        {
            get { return ClusterManager != null; }
        }

        /// <summary>
        /// This machine's node name.
        /// </summary>
        public string ClusterMachineName
        {
            get { return Environment.MachineName; }
        }

        public void RefreshClusterInformation()
        {
        }
    }
}
