using System;
using System.Management;

namespace TeltaTia.ClusterManager
{
    /// <summary>
    /// Wraps one MSCluster_ResourceGroup WMI instance; its methods are invoked through Instance.
    /// </summary>
    public class ClusterGroup : IDisposable
    {
        private readonly ManagementObject _instance;

        public ManagementObject Instance
        {
            get { return _instance; }
        }

        public ClusterGroup(ManagementObject queryObj)
        {
            // As in ClusterResource, the path text shows the class; any other class throws.
            var path = queryObj.ToString();
            if (path.IndexOf(@"\root\MSCluster:MSCluster_ResourceGroup") == -1)
                throw new ClusterManagerException(String.Format(ClusterResources.Error_TypeClassInvalid, path, @"\root\MSCluster:MSCluster_ResourceGroup"));

            _instance = queryObj;
        }

        public void Dispose()
        {
            if (Instance != null)
                Instance.Dispose();
        }
    }
}
