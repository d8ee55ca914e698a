using System;
using System.Collections.Generic;
using System.Management;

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

        private string _clusterMachineName;

        /// <summary>
        /// This machine's node name: the computer name (CSName) the cluster's machine reports,
        /// else this machine's name.
        /// </summary>
        public string ClusterMachineName
        {
            get { return _clusterMachineName ?? Environment.MachineName; }
        }

        /// <summary>
        /// Connects a ClusterManager to this machine; when that fails the machine is no cluster node
        /// and ClusterManager stays null.
        /// </summary>
        private void ConnectCluster()
        {
            ClusterManager.ClusterManager clusterManager = new ClusterManager.ClusterManager { Machine = Environment.MachineName };
            try
            {
                clusterManager.Connect();
                ManagementScope scope = new ManagementScope(clusterManager.Scope.Replace(@"root\MSCluster", @"root\CIMV2"), new ConnectionOptions());
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, new ObjectQuery("SELECT * FROM Win32_OperatingSystem"));
                foreach (ManagementObject os in searcher.Get())
                    _clusterMachineName = Convert.ToString(os["CSName"]);
                ClusterManager = clusterManager;
                FileTraceListener.WriteLineInfo("This machine is the node '{0}' of a failover cluster.", ClusterMachineName);
            }
            catch (Exception e)
            {
                FileTraceListener.WriteLineInfo("This machine is not a node of a failover cluster: {0}", e.Message);
            }
        }

        /// <summary>
        /// Reads for every item from the cluster: the group holding the instance's SQL Server
        /// resource, that resource, the item's own resource when it exists and the group's owner node.
        /// </summary>
        public void RefreshClusterInformation()
        {
            List<ServiceItem> items;
            lock (ServiceItems.SyncObject)
                items = new List<ServiceItem>(ServiceItems);

            try
            {
                Dictionary<string, List<string>> resourcesByGroup = new Dictionary<string, List<string>>();
                foreach (string groupName in ClusterManager.GetGroupNames())
                    resourcesByGroup[groupName] = ClusterManager.GetResourceNamesByGroup(groupName);

                foreach (ServiceItem serviceItem in items)
                {
                    string asResource = string.Format("SQL Server ({0})", serviceItem.InstanceName);
                    string serviceResource = string.Format("SQL Data Collection Service ({0})", serviceItem.InstanceName);
                    string group = string.Empty;
                    foreach (KeyValuePair<string, List<string>> pair in resourcesByGroup)
                    {
                        if (pair.Value.Exists(x => string.Equals(x, asResource, StringComparison.OrdinalIgnoreCase)))
                            group = pair.Key;
                    }

                    bool clustered = group.Length > 0;
                    serviceItem.ClusterGroup = group;
                    serviceItem.ASClusterResource = clustered ? asResource : string.Empty;
                    // A resource's active node is the owner node of the group that holds it.
                    serviceItem.ClusterOwner = clustered ? ClusterManager.GetOwnerNodeOfResource(asResource) : string.Empty;
                    serviceItem.ServiceClusterResource = ClusterManager.ResourceExist(serviceResource) ? serviceResource : string.Empty;
                }
            }
            catch (Exception e)
            {
                FileTraceListener.WriteLineException("Reading the cluster failed: {0}", e.Message);
            }
        }
    }
}
