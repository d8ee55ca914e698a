/*
 * Wraps the Windows cluster WMI provider in the root\MSCluster namespace behind one ClusterManager
 * object. It offers queries that list or look up groups, resources and nodes, and calls that bring
 * groups and resources online or offline, create or delete resources, and add owners or
 * dependencies. It also runs four background watcher threads that raise events. Each operation
 * builds and connects a fresh ManagementScope from Scope, Domain, Username, Password and
 * Authentication, runs a WQL query through GetManagementObjectCollection, and wraps the results in
 * ClusterGroup, ClusterResource or ClusterNode objects. Setting Machine fills Scope, and Connect
 * fills OperationSystem, which AddPossibleOwnerToResource reads. Most failures come back as
 * ClusterManagerException, carrying the method name and the inner message.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Threading;
using System.IO;


namespace TeltaTia.ClusterManager
{
    #region ClusterManagerClass
    /// <summary>
    /// Holds connection settings and the state of four watchers for one cluster. The query methods
    /// keep no connection between calls, only the settings below. The Enable, Disable and Abort
    /// methods read and replace the thread fields without any lock. Dispose only stops the watcher
    /// threads; nothing else is released.
    /// </summary>
    public class ClusterManager : IDisposable
    {
        /// <summary>
        /// Backing field for Machine. Scope is assigned only by the Machine setter, so Machine has
        /// to be set before any query or Connect, or GetScope receives a null path.
        /// </summary>
        private string _machine = null;

        /// <summary>
        /// Invocation lists for the four events. They are changed only through the event accessors
        /// below, using CompareExchange, and are read by the watcher threads through the lambdas
        /// passed to WatchEvents. Delegates are immutable, so a reader always sees a complete list,
        /// never a half-built one.
        /// </summary>
        private ResourceStateChangeEventHandler m_OnClusterObjectAdd = null;
        private ResourceStateChangeEventHandler m_OnClusterObjectRemove = null;
        private ResourceStateChangeEventHandler m_OnGroupStateChange = null;
        private ResourceStateChangeEventHandler m_OnResourceStateChange = null;

        /// <summary>
        /// Each watcher has a thread field, which is non-null while a thread has been started and
        /// not yet cleared, and an abort flag. The thread reads the flag between waits. Disable and
        /// Abort set the flag to true, and Enable sets it back to false before starting a new
        /// thread.
        /// </summary>
        private Thread _threadObjectAdd = null;
        private bool _abortThreadObjectAdd = false;

        private Thread _threadClusterObjectRemove = null;
        private bool _abortThreadObjectRemove = false;

        private Thread _threadGroupStateChange = null;
        private bool _abortThreadGroupStateChange = false;

        private Thread _threadResourceStateChange = null;
        private bool _abortThreadResourceStateChange = false;

        /// <summary>
        /// WMI namespace path used by every GetScope call. It is either the local root\MSCluster or
        /// a UNC form pointing at Machine.
        /// </summary>
        public string Scope { get; internal set; }
        public string Domain { get; set; }
        public string Machine 
        {
            get
            {
                return _machine;
            }
            set
            {
                _machine = value;
                // The comparison is exact and case-sensitive. A machine name that differs from
                // Environment.MachineName only in case still gets the remote form. Example:
                // Machine = "NODE2" on another host gives Scope = \\NODE2\root\MSCluster.
                if (_machine == Environment.MachineName)
                    Scope = @"root\MSCluster";
                else
                    Scope = @"\\" + Machine + @"\root\MSCluster";
            }
        }
        /// <summary>
        /// Filled only by Connect, through GetOperationSystem. Before Connect it holds the enum's
        /// default value, which affects the version check in AddPossibleOwnerToResource.
        /// </summary>
        public WindowsOperationSystem OperationSystem { get; internal set; }

        /// <summary>
        /// When null, GetScope leaves the matching ConnectionOptions property at its default
        /// instead of assigning null.
        /// </summary>
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Passed unchanged into ConnectionOptions.Authentication for every scope this class
        /// builds.
        /// </summary>
        public AuthenticationLevel Authentication { get; set; }

        /// <summary>
        /// Lock-free subscription. The loop reads the field, builds a combined delegate, and swaps
        /// it in only if the field still holds what was read. Example: two threads subscribe at
        /// once and both read null. The first swap succeeds. The second CompareExchange returns the
        /// first thread's delegate instead of null, so the loop runs again and combines with it,
        /// and neither handler is lost.
        /// </summary>
        public event ResourceStateChangeEventHandler OnClusterObjectAdd
        {
            add
            {
                ResourceStateChangeEventHandler comparand;
                ResourceStateChangeEventHandler current = m_OnClusterObjectAdd;
                do
                {
                    comparand = current;
                    var updated =
                        (ResourceStateChangeEventHandler)
                        Delegate.Combine(comparand, value);
                    // CompareExchange writes updated only when the field still equals comparand,
                    // and always returns the value it found. The loop ends when that value is the
                    // one this pass started from.
                    current = Interlocked.CompareExchange(ref m_OnClusterObjectAdd, updated, comparand);
                } while (current != comparand);
            }
            // Delegate.Remove takes out the last matching entry. If the handler is not subscribed,
            // the list stays as it was. If the last handler is removed, the field becomes null,
            // which WatchEvents treats as having no subscribers.
            remove
            {
                ResourceStateChangeEventHandler comparand;
                ResourceStateChangeEventHandler current = m_OnClusterObjectAdd;
                do
                {
                    comparand = current;
                    var updated =
                        (ResourceStateChangeEventHandler)
                        Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref m_OnClusterObjectAdd, updated, comparand);
                } while (current != comparand);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern as above, applied to the removed-object delegate field.
        /// </summary>
        public event ResourceStateChangeEventHandler OnClusterObjectRemove
        {
            add
            {
                ResourceStateChangeEventHandler comparand;
                ResourceStateChangeEventHandler current = m_OnClusterObjectRemove;
                do
                {
                    comparand = current;
                    var updated =
                        (ResourceStateChangeEventHandler)
                        Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref m_OnClusterObjectRemove, updated, comparand);
                } while (current != comparand);
            }
            remove
            {
                ResourceStateChangeEventHandler comparand;
                ResourceStateChangeEventHandler current = m_OnClusterObjectRemove;
                do
                {
                    comparand = current;
                    var updated =
                        (ResourceStateChangeEventHandler)
                        Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref m_OnClusterObjectRemove, updated, comparand);
                } while (current != comparand);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern, applied to the group state delegate field.
        /// </summary>
        public event ResourceStateChangeEventHandler OnGroupStateChange
        {
            add
            {
                ResourceStateChangeEventHandler comparand;
                ResourceStateChangeEventHandler current = m_OnGroupStateChange;
                do
                {
                    comparand = current;
                    var updated =
                        (ResourceStateChangeEventHandler)
                        Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref m_OnGroupStateChange, updated, comparand);
                } while (current != comparand);
            }
            remove
            {
                ResourceStateChangeEventHandler comparand;
                ResourceStateChangeEventHandler current = m_OnGroupStateChange;
                do
                {
                    comparand = current;
                    var updated =
                        (ResourceStateChangeEventHandler)
                        Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref m_OnGroupStateChange, updated, comparand);
                } while (current != comparand);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern, applied to the resource state delegate field.
        /// </summary>
        public event ResourceStateChangeEventHandler OnResourceStateChange
        {
            add
            {
                ResourceStateChangeEventHandler comparand;
                ResourceStateChangeEventHandler current = m_OnResourceStateChange;
                do
                {
                    comparand = current;
                    var updated =
                        (ResourceStateChangeEventHandler)
                        Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref m_OnResourceStateChange, updated, comparand);
                } while (current != comparand);
            }
            remove
            {
                ResourceStateChangeEventHandler comparand;
                ResourceStateChangeEventHandler current = m_OnResourceStateChange;
                do
                {
                    comparand = current;
                    var updated =
                        (ResourceStateChangeEventHandler)
                        Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref m_OnResourceStateChange, updated, comparand);
                } while (current != comparand);
            }
        }

        #region Public Methods
        #region Connect / Disconnect
        /// <summary>
        /// Connect checks reachability and fills OperationSystem. The Cluster returned by
        /// GetCluster is not kept. What matters is that building the scope and running the
        /// MSCluster_Cluster query throw when the machine or namespace cannot be reached. An empty
        /// result does not count as a failure here.
        /// </summary>
        public void Connect()
        {
            try
            {
                GetCluster();
                OperationSystem = GetOperationSystem();
            }
            catch (ManagementException mex)
            {
                // GetCluster already throws ClusterManagerException for its own failures. Those
                // are not ManagementException, so they fall to the general catch below and are
                // wrapped a second time, nesting the messages.
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.Connect", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.Connect", ex.Message), ex);
            }
        }
        /// <summary>
        /// Stops each of the four watchers in turn, blocking until each thread has ended. No WMI
        /// connection is held between calls, so there is nothing else to close.
        /// </summary>
        public void Disconnect()
        {
           DisableWatchers();
        }

        /// <summary>
        /// Calling Dispose more than once is harmless, because each Disable method returns at once
        /// when its thread field is null.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
        }
        #endregion 

        /// <summary>
        /// Returns a Cluster for the first MSCluster_Cluster instance, or null when the query finds
        /// none.
        /// </summary>
        internal Cluster GetCluster()
        {
            try
            {
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);

                var queryObj = new ObjectQuery("SELECT * FROM MSCluster_Cluster");
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                var managementObjectCollection = GetManagementObjectCollection(searcher);
                if (managementObjectCollection == null || managementObjectCollection.Count == 0)  
                        return null;
                    return new Cluster(managementObjectCollection[0]);
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetCluster", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetCluster", ex.Message), ex);
            }

        }//end GetCluster

        #region Get Groups
        /// <summary>
        /// Builds one ClusterGroup per MSCluster_ResourceGroup instance, in the order the provider
        /// returns them. A cluster with no groups gives an empty list, not null.
        /// </summary>
        public List<ClusterGroup> GetGroups()
        {
            try
            {
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);
                var clusterGroups = new List<ClusterGroup>();

                var queryObj = new ObjectQuery("SELECT * FROM MSCluster_ResourceGroup");
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                foreach (ManagementObject resourceGroup in GetManagementObjectCollection(searcher))
                    clusterGroups.Add(new ClusterGroup(resourceGroup));

                return clusterGroups;
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetGroups", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetGroups", ex.Message), ex);
            }
        }//end GetGroups

        /// <summary>
        /// Reads Name through GetPropertyValue&lt;string&gt;, so an instance whose Name is missing
        /// or not a string adds a null entry instead of throwing.
        /// </summary>
        public List<string> GetGroupNames()
        {
            try
            {
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);
                var groupNames = new List<string>();

                var queryObj = new ObjectQuery("SELECT * FROM MSCluster_ResourceGroup");
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                foreach (ManagementObject resourceGroup in GetManagementObjectCollection(searcher))
                    groupNames.Add(GetPropertyValue<string>(resourceGroup, "Name"));

                return groupNames;
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetGroups", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetGroups", ex.Message), ex);
            }
        }//end GetGroupNames
        #endregion 

        #region Get Single Group
        /// <summary>
        /// The empty-name check sits outside the try, so that error reaches the caller unwrapped.
        /// </summary>
        public ClusterGroup GetGroup(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "groupName"));
                
            try
            {
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);

                // Backslashes are doubled before quotes are escaped. In the other order, the
                // backslash added for a quote would itself be doubled. Example: O'Brien becomes
                // O\'Brien, and A\B becomes A\\B. Double quotes are not escaped here, which is
                // enough inside this single-quoted literal.
                var queryObj = new ObjectQuery("SELECT * FROM MSCluster_ResourceGroup where Name = '" + groupName.Replace(@"\", @"\\").Replace("'", @"\'") + "'");
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                var managementObjectCollection = GetManagementObjectCollection(searcher);
                // Only the first match is used. With no match the method returns null rather than
                // throwing.
                var clusterGroup = (managementObjectCollection.Count > 0) ? new ClusterGroup(managementObjectCollection[0]) : null;

                return clusterGroup;
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetGroups", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetGroups", ex.Message), ex);
            }
        }
        #endregion 

        #region Group Exist
        /// <summary>
        /// Only an empty name throws. Any failure inside the try, such as an unreachable machine or
        /// refused credentials, returns false. So false does not prove the group is absent.
        /// </summary>
        public bool GroupExist(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "groupName"));

            try
            {
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);
                var queryObj = new ObjectQuery("SELECT * FROM MSCluster_ResourceGroup where Name = '" + groupName.Replace(@"\", @"\\").Replace("'", @"\'") + "'");
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                var managementObjectCollection = GetManagementObjectCollection(searcher);
                return managementObjectCollection.Count > 0;
            }
            catch
            {
                return false;
            }
        }
        #endregion 

        #region Online / Offline
        /// <summary>
        /// Looks the group up by name with its own query, then invokes BringOnline on that
        /// instance. When no group matches, the ParamNotExist exception thrown inside the try is
        /// caught by the general catch and wrapped.
        /// </summary>
        public void BringGroupOnline(string groupName,uint segtimeout)
        {
            if (string.IsNullOrEmpty(groupName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "groupName"));

            try
            {
                var clusterGroup = GetGroup(groupName);
                if (clusterGroup == null)
                    throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamNotExist, "Group", groupName));

                using (var inParams = clusterGroup.Instance.GetMethodParameters("BringOnline"))
                {
                    inParams["TimeOut"] = segtimeout;
                    // The output object from InvokeMethod is not read. Success is judged only by
                    // the absence of an exception.
                    clusterGroup.Instance.InvokeMethod("BringOnline", inParams, null);
                }
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.BringGroupOnline", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.BringGroupOnline", ex.Message), ex);
            }
        }

        /// <summary>
        /// Mirrors BringGroupOnline, invoking TakeOffline with the same lookup, TimeOut value and
        /// wrapping.
        /// </summary>
        public void TakeGroupOffline(string groupName, uint segtimeout)
        {
            if (string.IsNullOrEmpty(groupName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "groupName"));

            try
            {
                var clusterGroup = GetGroup(groupName);
                if (clusterGroup == null)
                    throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamNotExist, "Group", groupName));

                using (var inParams = clusterGroup.Instance.GetMethodParameters("TakeOffline"))
                {
                    inParams["TimeOut"] = segtimeout;
                    clusterGroup.Instance.InvokeMethod("TakeOffline", inParams, null);
                }
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.TakeGroupOffline", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.TakeGroupOffline", ex.Message), ex);
            }
        }
        #endregion 

        #region Get Resources
        /// <summary>
        /// Builds one ClusterResource per MSCluster_Resource instance. An empty cluster gives an
        /// empty list.
        /// </summary>
        public List<ClusterResource> GetResources()
        {
            try
            {
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);
                var clusterResourceCollection = new List<ClusterResource>();

                var queryObj = new ObjectQuery("SELECT * FROM MSCluster_Resource");
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                foreach (ManagementObject resource in GetManagementObjectCollection(searcher))
                    clusterResourceCollection.Add(new ClusterResource(resource));

                return clusterResourceCollection;
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetResources", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetResources", ex.Message), ex);
            }
        }//end GetResources

        /// <summary>
        /// As GetGroupNames: a missing or non-string Name yields a null entry.
        /// </summary>
        public List<string> GetResourceNames()
        {
            try
            {
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);
                var resourceNames = new List<string>();

                var queryObj = new ObjectQuery("SELECT * FROM MSCluster_Resource");
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                foreach (ManagementObject resource in GetManagementObjectCollection(searcher))
                    resourceNames.Add(GetPropertyValue<string>(resource, "Name"));

                return resourceNames;
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetResources", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetResources", ex.Message), ex);
            }
        }//end GetResourceNames

        /// <summary>
        /// Works in two steps. First the association query, then one GetResource call per member,
        /// each opening its own scope. A group of n resources therefore costs n + 1 queries, and an
        /// entry is null if its resource cannot be found by the time GetResource runs.
        /// </summary>
        internal List<ClusterResource> GetResourcesByGroup(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "groupName"));

            try
            {
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);
                var clusterResourceCollection = new List<ClusterResource>();

                // The filter compares against the whole object path held in GroupComponent, so the
                // group name sits in single quotes inside a double-quoted WQL literal. Backslashes are
                // doubled and both quote characters escaped, so no group name changes the query text.
                var queryObj = new ObjectQuery(@"SELECT * FROM MSCluster_ResourceGroupToResource WHERE GroupComponent = ""MSCluster_ResourceGroup.Name='" + EscapeWqlLiteral(groupName) + @"'""");
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                var col = GetManagementObjectCollection(searcher);
                foreach (ManagementObject groupToResource in col)
                {
                    /* la propiedad PartComponent viene con el formato: 
                     * MSCluster_Resource.Name="Server Name"
                     * por ello se extrae el el nombre del servidor usando el método Replace
                     * */
                    var resourceName = groupToResource["PartComponent"].ToString().Replace(@"MSCluster_Resource.Name=""", "").Replace(@"""", "").Replace(@"\\", @"\");
                    // Example: PartComponent MSCluster_Resource.Name="Disk A\\B" loses the prefix,
                    // giving Disk A\\B" with its closing quote. The quote is then removed, and \\
                    // becomes \, giving Disk A\B.
                    clusterResourceCollection.Add(GetResource(resourceName));
                }//end foreach
                return clusterResourceCollection;
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetResourcesByGroup", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetResourcesByGroup", ex.Message), ex);
            }
        }//end GetResoucesByGroup

        /// <summary>
        /// Same association query as GetResourcesByGroup, but it returns the parsed names without
        /// querying each resource. It costs one query no matter how large the group is.
        /// </summary>
        internal List<string> GetResourceNamesByGroup(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "groupName"));

            try
            {
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);
                var resourceNames = new List<string>();

                var queryObj = new ObjectQuery(@"SELECT * FROM MSCluster_ResourceGroupToResource WHERE GroupComponent = ""MSCluster_ResourceGroup.Name='" + EscapeWqlLiteral(groupName) + @"'""");
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                var col = GetManagementObjectCollection(searcher);
                foreach (ManagementObject groupToResource in col)
                {
                    /* la propiedad PartComponent viene con el formato: 
                     * MSCluster_Resource.Name="Server Name"
                     * por ello se extrae el el nombre del servidor usando el método Replace
                     * */
                    var resourceName = groupToResource["PartComponent"].ToString().Replace(@"MSCluster_Resource.Name=""", "").Replace(@"""", "").Replace(@"\\", @"\");
                    resourceNames.Add(resourceName);
                }//end foreach
                return resourceNames;
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetResourcesByGroup", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetResourcesByGroup", ex.Message), ex);
            }
        }//end GetResourceNamesByGroup
        #endregion 

        #region Get Single Resource
        /// <summary>
        /// Shared lookup used by most resource methods. Each call builds and connects its own
        /// scope.
        /// </summary>
        public ClusterResource GetResource(string resourceName)
        {
            if(string.IsNullOrEmpty(resourceName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "resourceName"));
                
            try
            {
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);

                // Escaped as in GetGroup: backslashes first, then single quotes. Example: Data\01
                // is sent as Data\\01.
                var queryObj = new ObjectQuery("SELECT * FROM MSCluster_Resource where Name = '" + resourceName.Replace(@"\", @"\\").Replace("'", @"\'") + "'");
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                var managementObjectCollection = GetManagementObjectCollection(searcher);
                var clusterResource = (managementObjectCollection.Count > 0) ? new ClusterResource(managementObjectCollection[0]) : null;

                return clusterResource;
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetResource", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetResource", ex.Message), ex);
            }
        }//end GetResource
        #endregion

        #region Create Resource
        /// <summary>
        /// The method is invoked on a ManagementClass in a scope connected as the queries are, with
        /// Domain, Username, Password and Authentication. The new resource is then read back by name
        /// and can be null if the lookup finds nothing.
        /// </summary>
        public ClusterResource CreateResource(string groupName, string resourceName, string resourceType, bool separateMonitor = false)
        {
            // All three names are checked before any WMI call, outside the try, so these errors
            // reach the caller unwrapped.
            if(string.IsNullOrEmpty(groupName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "groupName"));
            if(string.IsNullOrEmpty(resourceName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "resourceName"));
            if(string.IsNullOrEmpty(resourceType))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "resourceType"));

            try
            {
                // CreateResource is invoked on the MSCluster_Resource class, not on an instance,
                // so a ManagementClass is built over a scope connected with the same settings as
                // the queries.
                var clusterResource = new ManagementClass(GetScope(Scope, Domain, Machine, Username, Password, Authentication), new ManagementPath("MSCluster_Resource"), null);
                using (var inParams = clusterResource.GetMethodParameters("CreateResource"))
                {
                    inParams["Group"] = groupName;
                    inParams["ResourceName"] = resourceName;
                    inParams["ResourceType"] = resourceType;
                    // Passed to the provider as a boolean in the SeparateMonitor argument; it
                    // defaults to false.
                    inParams["SeparateMonitor"] = separateMonitor;

                    clusterResource.InvokeMethod("CreateResource", inParams, null);

                    // Reads the new resource back with a fresh query, so the caller gets a
                    // ClusterResource holding the provider's current instance.
                    return GetResource(resourceName);
                }
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.CreateResource", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.CreateResource", ex.Message), ex);
            }
        }
        #endregion 

        #region Delete Resource
        /// <summary>
        /// Invokes DeleteResource on resource.Instance, the object captured when the resource was
        /// fetched, with no input arguments set.
        /// </summary>
        public void DeleteResource(ClusterResource resource)
        {
            if (resource == null)
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "resource"));
            try
            {
                using (var inParams = resource.Instance.GetMethodParameters("DeleteResource"))
                {
                    resource.Instance.InvokeMethod("DeleteResource", inParams, null);
                }
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.DeleteResource", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.DeleteResource", ex.Message), ex);
            }
        }//end DeleteResource
        
        public void DeleteResource(string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "resourceName"));
            
            try
            {
                var resource = GetResource(resourceName);
                // If no resource has this name, GetResource returns null and the overload above
                // throws its empty-parameter error, wrapped again here.
                DeleteResource(resource);
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.DeleteResource", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.DeleteResource", ex.Message), ex);
            }
        }//end DeleteResource

        /// <summary>
        /// As with GroupExist, every failure inside the try, including a connection failure,
        /// answers false.
        /// </summary>
        public bool ResourceExist(string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "resourceName"));

            try
            {
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);
                var queryObj = new ObjectQuery("SELECT * FROM MSCluster_Resource where Name = '" + resourceName.Replace(@"\", @"\\").Replace("'", @"\'") + "'");
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                var managementObjectCollection = GetManagementObjectCollection(searcher);
                return managementObjectCollection.Count > 0;
            }
            catch 
            {
                return false;
            }
        }
        #endregion

        #region Online / Offline
        /// <summary>
        /// Works like BringGroupOnline but on a resource. If no value is given for segtimeout,
        /// TimeOut is 1.
        /// </summary>
        public void BringResourceOnline(string resourceName, uint segtimeout = 1)
        {
            if (string.IsNullOrEmpty(resourceName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "resourceName"));

            try
            {
                var resource = GetResource(resourceName);
                if (resource == null)
                    throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamNotExist, "Resource", resourceName));
                    
                using (var inParams = resource.Instance.GetMethodParameters("BringOnline"))
                {
                    inParams["TimeOut"] = segtimeout;
                    resource.Instance.InvokeMethod("BringOnline", inParams, null);
                }
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.BringResourceOnline", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.BringResourceOnline", ex.Message), ex);
            }
        }

        /// <summary>
        /// Mirrors BringResourceOnline, invoking TakeOffline. TimeOut also defaults to 1.
        /// </summary>
        public void TakeResourceOffline(string resourceName, uint segtimeout = 1)
        {
            if (string.IsNullOrEmpty(resourceName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "resourceName"));

            try
            {
                var resource = GetResource(resourceName);
                if (resource == null)
                    throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamNotExist, "Resource", resourceName));

                using (var inParams = resource.Instance.GetMethodParameters("TakeOffline"))
                {
                    inParams["TimeOut"] = segtimeout;
                    resource.Instance.InvokeMethod("TakeOffline", inParams, null);
                }
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.TakeResourceOffline", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.TakeResourceOffline", ex.Message), ex);
            }
        }
        #endregion 

        #region AddPossibleOwnerToResource
        /// <summary>
        /// Adds one node to the resource's possible owners through the AddPossibleOwner method on
        /// its instance.
        /// </summary>
        public void AddPossibleOwnerToResource(ClusterResource resource, string nodeName)
        {
            if (resource == null)
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "resource"));

            if (string.IsNullOrEmpty(nodeName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "nodeName"));
            try
            {
                // When OperationSystem compares below Windows2008, the method returns without any
                // call and without an exception. Because OperationSystem is set only by Connect,
                // Connect must run first for this check to reflect the cluster's version.
                if (OperationSystem < WindowsOperationSystem.Windows2008)
                    return;

                using (var inParams = resource.Instance.GetMethodParameters("AddPossibleOwner"))
                {
                    inParams["NodeName"] = nodeName;
                    resource.Instance.InvokeMethod("AddPossibleOwner", inParams, null);
                }
            }

            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.AddPossibleOwnerToResource", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.AddPossibleOwnerToResource", ex.Message), ex);
            }
        }//end AddPossibleOwnerToResource

        /// <summary>
        /// Handles the names one at a time, in array order, and stops at the first failure; owners
        /// added before that stay added. A null array throws from the foreach itself, not as
        /// ClusterManagerException.
        /// </summary>
        public void AddPossibleOwnerToResource(ClusterResource resource, string[] nodeNames)
        {
            foreach (var nodeName in nodeNames)
                AddPossibleOwnerToResource(resource, nodeName);
        }//end AddPossibleOwnerToResource

        /// <summary>
        /// No empty-name check here; GetResource supplies it. A missing resource reaches the null
        /// check in the overload above.
        /// </summary>
        public void AddPossibleOwnerToResource(string resourceName, string nodeName)
        {
            var resource = GetResource(resourceName);
            AddPossibleOwnerToResource(resource, nodeName);
            
        }//end AddPossibleOwnerToResource

        /// <summary>
        /// Looks the resource up once and then adds every name to that same instance.
        /// </summary>
        public void AddPossibleOwnerToResource(string resourceName, string[] nodeNames)
        {
            var resource = GetResource(resourceName);
            AddPossibleOwnerToResource(resource, nodeNames);

        }//end AddPossibleOwnerToResource

        #endregion 

        # region GetDependentResourcesByResource
        /// <summary>
        /// Lists the resources that depend on the given one. The query matches the given resource
        /// on the Antecedent side of the association and reads the Dependent side.
        /// </summary>
        public List<ClusterResource> GetDependentResourcesByResource(string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "resourceName"));

            try
            {
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);
                var resources = new List<ClusterResource>();

                // The resource name is escaped as the group name above, so a name holding a quote or
                // backslash does not change the query.
                var queryObj = new ObjectQuery(@"SELECT * FROM MSCluster_ResourceToDependentResource WHERE Antecedent = ""MSCluster_Resource.Name='" + EscapeWqlLiteral(resourceName) + @"'""");
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                var col = GetManagementObjectCollection(searcher);
                foreach (ManagementObject resourceToResource in col)
                {
                    /* la propiedad Dependent viene con el formato: 
                     * MSCluster_Resource.Name="Server Name"
                     * por ello se extrae el el nombre del servidor usando el método Replace
                     * */
                    var dependentName = resourceToResource["Dependent"].ToString().Replace(@"MSCluster_Resource.Name=""", "").Replace(@"""", "").Replace(@"\\", @"\");
                    // One GetResource query per dependent, so an entry can be null if that
                    // resource no longer exists.
                    resources.Add(GetResource(dependentName));
                }//end foreach
                return resources;
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetDependentResourcesByResource", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetDependentResourcesByResource", ex.Message), ex);
            }
        }//end GetDependentResourcesByResource

        /// <summary>
        /// Same query and parsing as GetDependentResourcesByResource, but it returns the names
        /// without querying each resource.
        /// </summary>
        public List<string> GetDependentResourceNamesByResource(string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "resourceName"));

            try
            {
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);
                var resources = new List<string>();

                var queryObj = new ObjectQuery(@"SELECT * FROM MSCluster_ResourceToDependentResource WHERE Antecedent = ""MSCluster_Resource.Name='" + EscapeWqlLiteral(resourceName) + @"'""");
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                var col = GetManagementObjectCollection(searcher);
                foreach (ManagementObject resourceToResource in col)
                {
                    /* la propiedad Dependent viene con el formato: 
                     * MSCluster_Resource.Name="Server Name"
                     * por ello se extrae el el nombre del servidor usando el método Replace
                     * */
                    var dependentName = resourceToResource["Dependent"].ToString().Replace(@"MSCluster_Resource.Name=""", "").Replace(@"""", "").Replace(@"\\", @"\");
                    resources.Add(dependentName);
                }//end foreach
                return resources;
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetDependentResourcesByResource", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetDependentResourcesByResource", ex.Message), ex);
            }
        }//end GetDependentResourceNamesByResource
        #endregion 

        #region SetDependentResourcesByResource
        /// <summary>
        /// Calls AddDependency on resource once per name, in array order. One input-parameter
        /// object is reused, and only its Resource value is overwritten on each pass. If a call
        /// fails partway through, dependencies added before it are not undone.
        /// </summary>
        public void SetDependentResourcesByResource(ClusterResource resource, string[] dependents)
        {
            if (resource == null)
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "resource"));
            if (dependents == null || dependents.Length == 0)
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "dependents"));
            try
            {
                using (var inParams = resource.Instance.GetMethodParameters("AddDependency"))
                {
                    foreach (var depName in dependents)
                    {
                        inParams["Resource"] = depName;
                        resource.Instance.InvokeMethod("AddDependency", inParams, null);
                    }//end foreach
                }
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetDependentResourcesByResource", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetDependentResourcesByResource", ex.Message), ex);
            }
        }
        #endregion 

        #region Get Nodes
        /// <summary>
        /// Builds one ClusterNode per MSCluster_Node instance. An empty result gives an empty list.
        /// </summary>
        public List<ClusterNode> GetNodes()
        {
            try
            {
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);
                var nodes = new List<ClusterNode>();

                var queryObj = new ObjectQuery("SELECT * FROM MSCluster_Node");
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                var col = GetManagementObjectCollection(searcher);
                foreach (ManagementObject node in col)
                    nodes.Add(new ClusterNode(node));

                return nodes;
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetNodes", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetNodes", ex.Message), ex);
            }
        }//end GetNodes

        /// <summary>
        /// As the other name lists: a missing or non-string Name adds null.
        /// </summary>
        public List<string> GetNodeNames()
        {
            try
            {
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);
                var nodes = new List<string>();

                var queryObj = new ObjectQuery("SELECT * FROM MSCluster_Node");
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                var col = GetManagementObjectCollection(searcher);
                foreach (ManagementObject node in col)
                    nodes.Add(GetPropertyValue<string>(node, "Name"));

                return nodes;
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetNodes", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetNodes", ex.Message), ex);
            }
        }//end GetNodeNames

        /// <summary>
        /// Returns the first node whose Name matches, or null when there is none. The name is
        /// escaped as in GetGroup.
        /// </summary>
        public ClusterNode GetNode(string nodeName)
        {
            if (string.IsNullOrEmpty(nodeName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "nodeName"));

            try
            {
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);
                var queryObj = new ObjectQuery(@"SELECT * FROM MSCluster_Node where Name ='" + nodeName.Replace(@"\", @"\\").Replace("'", @"\'") + @"'");
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                var managementObjectCollection = GetManagementObjectCollection(searcher);
                return managementObjectCollection != null && managementObjectCollection.Count > 0 ? new ClusterNode(managementObjectCollection[0]) : null;
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetNode", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetNode", ex.Message), ex);
            }
        }//end GetNode
        #endregion 

        #region GetPossibleOwnerNodesByResource
        /// <summary>
        /// Lists the nodes allowed to own the resource. It runs one GetNode query per association
        /// entry, so n owners cost n + 1 queries, and an entry is null when GetNode finds no match.
        /// </summary>
        public List<ClusterNode> GetPossibleOwnerNodesByResource(string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "resourceName"));

            try
            {
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);
                var nodes = new List<ClusterNode>();

                // The name is escaped as above. Node names in PartComponent are not unescaped for
                // backslashes, unlike the resource paths above.
                var queryObj = new ObjectQuery(@"SELECT * FROM MSCluster_ResourceToPossibleOwner  WHERE GroupComponent = ""MSCluster_Resource.Name='" + EscapeWqlLiteral(resourceName) + @"'""");
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                var col = GetManagementObjectCollection(searcher);
                foreach (ManagementObject resourceToPossibleOwner in col)
                {
                    /* la propiedad PartComponent viene con el formato: 
                     * MSCluster_Node.Name="Server Name"
                     * por ello se extrae el el nombre del servidor usando el método Replace
                     * */
                    var nodeName = resourceToPossibleOwner["PartComponent"].ToString().Replace(@"MSCluster_Node.Name=""", "").Replace(@"""", "");
                    nodes.Add(GetNode(nodeName));
                }//end foreach
                return nodes;
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetPossibleOwnerNodesByResource", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetPossibleOwnerNodesByResource", ex.Message), ex);
            }
        }//end GetPossibleOwnerNodesByResource

        /// <summary>
        /// Same query and parsing as GetPossibleOwnerNodesByResource, but it returns the names
        /// only.
        /// </summary>
        public List<string> GetPossibleOwnerNodeNamesByResource(string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "resourceName"));

            try
            {
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);
                var nodes = new List<string>();

                var queryObj = new ObjectQuery(@"SELECT * FROM MSCluster_ResourceToPossibleOwner  WHERE GroupComponent = ""MSCluster_Resource.Name='" + EscapeWqlLiteral(resourceName) + @"'""");
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                var col = GetManagementObjectCollection(searcher);
                foreach (ManagementObject resourceToPossibleOwner in col)
                {
                    /* la propiedad PartComponent viene con el formato: 
                     * MSCluster_Node.Name="Server Name"
                     * por ello se extrae el el nombre del servidor usando el método Replace
                     * */
                    var nodeName = resourceToPossibleOwner["PartComponent"].ToString().Replace(@"MSCluster_Node.Name=""", "").Replace(@"""", "");
                    nodes.Add(nodeName);
                }//end foreach
                return nodes;
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetPossibleOwnerNodesByResource", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetPossibleOwnerNodesByResource", ex.Message), ex);
            }
        }//end GetPossibleOwnerNodeNamesByResource
        #endregion 

        #region GetOwnerNodeOfResource
        /// <summary>
        /// Returns the node that currently hosts the resource. The answer is an empty string, not
        /// null, when no association entry is found.
        /// </summary>
        public string GetOwnerNodeOfResource(string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
                throw new ClusterManagerException(string.Format(ClusterResources.Error_ParamEmpty, "resourceName"));

            var nodeName = string.Empty;
            try
            {

                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);
                // The name is placed inside a double-quoted object path within a single-quoted WQL
                // literal: backslashes are doubled and both quote characters escaped. Example: R\1 is
                // matched as MSCluster_Resource.Name="R\\1".
                var queryObj = new ObjectQuery(string.Format("SELECT * FROM MSCluster_NodeToActiveResource where PartComponent='MSCluster_Resource.Name=\"{0}\"'", EscapeWqlLiteral(resourceName)));
                var searcher = new ManagementObjectSearcher(managementScope, queryObj);
                var managementObjectCollection = GetManagementObjectCollection(searcher);
                if (managementObjectCollection != null && managementObjectCollection.Count > 0)
                {
                    // Usualmente es un solo nodo 
                    var managementObject = managementObjectCollection[0];
                    // Example: GroupComponent MSCluster_Node.Name="NODE1" gives NODE1 once the
                    // prefix and the quotes are removed. Any doubled backslash is reduced to one.
                    nodeName = managementObject["GroupComponent"].ToString().Replace("MSCluster_Node.Name=\"", "").Replace("\"", "").Replace("\\\\", "\\");
                    return nodeName;
                }
            }
            catch (ManagementException mex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetOwnerNodeOfResource", mex.Message), mex);
            }
            catch (Exception ex)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_MethodExecute, "ClusterManager.GetOwnerNodeOfResource", ex.Message), ex);
            }
            // Reached only when the query returned no entries.
            return nodeName;
        }//end GetOwnerNodeOfResource
        #endregion 
        #endregion 

        #region Watchers
        #region Resource State Change Events
        /// <summary>
        /// Restarts the watcher when one is already running: the old thread is stopped and waited
        /// for before the new one starts. Calling Enable twice therefore never leaves two threads
        /// watching the same events.
        /// </summary>
        public void EnableWatcherResourceStateChange()
        {
            if (_threadResourceStateChange != null)
                DisableWatcherResourceStateChange(500);

            // The flag must be reset after the stop and before Start. If it were still true from
            // the stop, the new thread would leave its loop at once.
            _abortThreadResourceStateChange = false;
            _threadResourceStateChange = new Thread(ThreadWatcherResourceStateChange);
            _threadResourceStateChange.Start();
        }
        /// <summary>
        /// Sets the flag and polls every 100 ms until the thread reports Stopped. The thread sees
        /// the flag after its current one-second wait, or after its one-second pause following a
        /// failure. Event handlers run on this watcher thread, so a handler that disables its own
        /// watcher waits for its own thread to stop and never returns.
        /// </summary>
        public void DisableWatcherResourceStateChange(int timeOutWatcher)
        {
            if (_threadResourceStateChange == null)
                return;

            _abortThreadResourceStateChange = true;
            while (_threadResourceStateChange.ThreadState != ThreadState.Stopped)
            {
                Thread.Sleep(100);
            }
            _threadResourceStateChange = null;
        }

        /// <summary>
        /// Requests Thread.Abort and clears the field at once, without waiting. A following Enable
        /// can therefore start a new thread while the old one is still ending.
        /// </summary>
        public void AbortWatcherResourceStateChange()
        {

            if (_threadResourceStateChange == null)
                return;

            _abortThreadResourceStateChange = true;
            _threadResourceStateChange.Abort();
            _threadResourceStateChange = null;
        }
        #endregion 
       
        #region Group State Change Events
        /// <summary>
        /// Same start and restart rule as EnableWatcherResourceStateChange, for the group state
        /// watcher.
        /// </summary>
        public void EnableWatcherGroupStateChange()
        {
            if (_threadGroupStateChange != null)
                DisableWatcherGroupStateChange(500);

            _abortThreadGroupStateChange = false;
            _threadGroupStateChange = new Thread(ThreadWatcherGroupStateChange);
            _threadGroupStateChange.Start();
        }
        /// <summary>
        /// Polls every 100 ms until the group watcher thread has stopped, like the resource state
        /// version.
        /// </summary>
        public void DisableWatcherGroupStateChange(int timeOutWatcher)
        {
            if (_threadGroupStateChange == null)
                return;

            _abortThreadGroupStateChange = true;
            while (_threadGroupStateChange.ThreadState != ThreadState.Stopped)
            {
                Thread.Sleep(100);
            }
            _threadGroupStateChange = null;
        }

        /// <summary>
        /// Aborts without waiting, like AbortWatcherResourceStateChange.
        /// </summary>
        public void AbortWatcherGroupStateChange()
        {

            if (_threadGroupStateChange == null)
                return;

            _abortThreadGroupStateChange = true;
            _threadGroupStateChange.Abort();
            _threadGroupStateChange = null;
        }
        #endregion

        #region Cluster Object Change Events
        #region Add
        /// <summary>
        /// Same start and restart rule as the other watchers, for added cluster objects.
        /// </summary>
        public void EnableWatcherClusterObjectAdd()
        {
            if (_threadObjectAdd != null)
                DisableWatcherClusterObjectAdd(500);

            _abortThreadObjectAdd = false;
            _threadObjectAdd = new Thread(ThreadWatcherObjectAdd);
            _threadObjectAdd.Start();
        }
        /// <summary>
        /// Polls every 100 ms until the added-object watcher thread has stopped.
        /// </summary>
        public void DisableWatcherClusterObjectAdd(int timeOutWatcher)
        {
            if (_threadObjectAdd == null)
                return;

            _abortThreadObjectAdd = true;
            while (_threadObjectAdd.ThreadState != ThreadState.Stopped)
            {
                Thread.Sleep(100);
            }
            _threadObjectAdd = null;
        }

        /// <summary>
        /// Aborts without waiting, like the other Abort methods.
        /// </summary>
        public void AbortWatcherClusterObjectAdd()
        {

            if (_threadObjectAdd == null)
                return;

            _abortThreadObjectAdd = true;
            _threadObjectAdd.Abort();
            _threadObjectAdd = null;
        }
        #endregion

        #region Remove
        /// <summary>
        /// Same start and restart rule as the other watchers, for removed cluster objects.
        /// </summary>
        public void EnableWatcherClusterObjectRemove()
        {
            if (_threadClusterObjectRemove != null)
                DisableWatcherClusterObjectRemove(500);

            _abortThreadObjectRemove = false;
            _threadClusterObjectRemove = new Thread(ThreadWatcherObjectRemove);
            _threadClusterObjectRemove.Start();
        }
        /// <summary>
        /// Polls every 100 ms until the removed-object watcher thread has stopped.
        /// </summary>
        public void DisableWatcherClusterObjectRemove(int timeOutWatcher)
        {
            if (_threadClusterObjectRemove == null)
                return;

            _abortThreadObjectRemove = true;
            while (_threadClusterObjectRemove.ThreadState != ThreadState.Stopped)
            {
                Thread.Sleep(100);
            }
            _threadClusterObjectRemove = null;
        }

        /// <summary>
        /// Aborts without waiting, like the other Abort methods.
        /// </summary>
        public void AbortWatcherClusterObjectRemove()
        {

            if (_threadClusterObjectRemove == null)
                return;

            _abortThreadObjectRemove = true;
            _threadClusterObjectRemove.Abort();
            _threadClusterObjectRemove = null;
        }
        #endregion
        #endregion
        
        /// <summary>
        /// Starts four threads, and each opens its own scope and event watcher. They are foreground
        /// threads, since IsBackground is never set, so the process keeps running until they are
        /// disabled or aborted.
        /// </summary>
        public void EnableWatchers()
        {
            EnableWatcherClusterObjectAdd();
            EnableWatcherClusterObjectRemove();
            EnableWatcherGroupStateChange();
            EnableWatcherResourceStateChange();
        }
        /// <summary>
        /// The watchers are stopped one after another, so the total wait can approach the sum of
        /// the four individual waits, about a second or more each.
        /// </summary>
        public void DisableWatchers()
        {
            DisableWatcherClusterObjectAdd(100);
            DisableWatcherClusterObjectRemove(100);
            DisableWatcherGroupStateChange(100);
            DisableWatcherResourceStateChange(100);
        }
        /// <summary>
        /// Aborts all four threads without waiting for any of them to end.
        /// </summary>
        public void AbortWatchers()
        {
            AbortWatcherClusterObjectAdd();
            AbortWatcherClusterObjectRemove();
            AbortWatcherGroupStateChange();
            AbortWatcherResourceStateChange();

        }
        /// <summary>
        /// The lambdas read the flag and the delegate field each time they are called. A stop
        /// request, or a handler added after the thread started, is therefore seen on the next pass
        /// of the loop.
        /// </summary>
        void ThreadWatcherResourceStateChange()
        {
            WatchEvents("resource state changes", GetEventResourceStateChange,
                        () => _abortThreadResourceStateChange, () => m_OnResourceStateChange);
        }

        void ThreadWatcherGroupStateChange()
        {
            WatchEvents("group state changes", GetEventGroupStateChange,
                        () => _abortThreadGroupStateChange, () => m_OnGroupStateChange);
        }

        void ThreadWatcherObjectAdd()
        {
            WatchEvents("added cluster objects", GetEventClusterObjectAdd,
                        () => _abortThreadObjectAdd, () => m_OnClusterObjectAdd);
        }

        void ThreadWatcherObjectRemove()
        {
            WatchEvents("removed cluster objects", GetEventClusterObjectRemove,
                        () => _abortThreadObjectRemove, () => m_OnClusterObjectRemove);
        }

        /// <summary>
        /// The loop of each watcher thread. The abort flag is read only between waits; each
        /// WaitForNextEvent gives up after the 1-second timeout, which throws and is swallowed. That
        /// keeps shutdown latency near one second. A setup failure before the loop (machine
        /// unreachable, credentials refused) is traced and ends the thread.
        /// </summary>
        void WatchEvents(string watched, Func<ManagementScope, ManagementEventWatcher> getEventWatcher,
                         Func<bool> abortRequested, Func<ResourceStateChangeEventHandler> handler)
        {
            // One-second wait per WaitForNextEvent call. This also sets how often the abort flag
            // is checked.
            var timeOutWatcher = new TimeSpan(0, 0, 0, 1);
            ManagementEventWatcher managementEventWatcher;
            try
            {
                // The scope and watcher are built on the watcher thread, so a connection failure
                // shows up only in the trace, not to the caller of Enable.
                var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);
                managementEventWatcher = getEventWatcher(managementScope);
            }
            catch (Exception ex)
            {
                FileTraceListener.WriteLineException("Watching the " + watched + " of the cluster failed: {0}", ex.Message);
                return;
            }
            // The abort flag is read once per pass, before each wait.
            while (!abortRequested())
            {
                try
                {
                    // The options are rebuilt on each pass: no context, the one-second timeout,
                    // and a block size of 1, so each call returns a single event.
                    managementEventWatcher.Options = new EventWatcherOptions(null, timeOutWatcher, 1);
                    // WaitForNextEvent blocks for up to the timeout. The event is wrapped in
                    // EventResourceStateChange whichever of the four queries produced it.
                    var baseEvent = new EventResourceStateChange(managementEventWatcher.WaitForNextEvent());
                    // The handler runs on this watcher thread; exceptions it throws are traced by
                    // the catch below.
                    var onEvent = handler();
                    // The delegate read by handler() is null when there are no subscribers, and
                    // the event is then dropped.
                    if (onEvent != null)
                        onEvent(this, baseEvent);
                }
                catch (ManagementException mex) when (mex.ErrorCode == ManagementStatus.Timedout)
                {
                    // No event within timeOutWatcher: wait again.
                }
                catch (Exception ex)
                {
                    // Connection lost or a handler failed: traced, then a pause, so repeated failures
                    // do not spin.
                    FileTraceListener.WriteLineException("Watching the " + watched + " of the cluster failed: {0}", ex.Message);
                    Thread.Sleep(timeOutWatcher);
                }
            }
            // Stop and Dispose run only when the loop ends because the abort flag was seen.
            managementEventWatcher.Stop();
            managementEventWatcher.Dispose();
        }
        #endregion 

        #region Management Events Queries
        /// <summary>
        /// GetScope already returns a connected scope, so Connect here runs only for a scope that
        /// is not yet connected.
        /// </summary>
        internal ManagementEventWatcher GetEventResourceStateChange(ManagementScope scope)
        {
            if (!scope.IsConnected)
                scope.Connect();

            // Subscribes to every resource state change event that the cluster provider raises,
            // with no filter.
            var query = new EventQuery("SELECT * FROM MSCluster_EventResourceStateChange");
            return new ManagementEventWatcher(scope, query);
        }

        /// <summary>
        /// As GetEventResourceStateChange, but subscribes to group state changes.
        /// </summary>
        internal ManagementEventWatcher GetEventGroupStateChange(ManagementScope scope)
        {
            if (!scope.IsConnected)
                scope.Connect();

            var query = new EventQuery("SELECT * FROM MSCluster_EventGroupStateChange");
            return new ManagementEventWatcher(scope, query);
        }

        /// <summary>
        /// As the methods above, but subscribes to object-add events.
        /// </summary>
        internal ManagementEventWatcher GetEventClusterObjectAdd(ManagementScope scope)
        {
            if (!scope.IsConnected)
                scope.Connect();

            var query = new EventQuery("SELECT * FROM MSCluster_EventObjectAdd");
            return new ManagementEventWatcher(scope, query);
        }

        /// <summary>
        /// As the methods above, but subscribes to object-remove events.
        /// </summary>
        internal ManagementEventWatcher GetEventClusterObjectRemove(ManagementScope scope)
        {
            if (!scope.IsConnected)
                scope.Connect();

            var query = new EventQuery("SELECT * FROM MSCluster_EventObjectRemove");
            return new ManagementEventWatcher(scope, query);
        }
        #endregion 

        #region Get OperationSystem
        /// <summary>
        /// Reads Win32_OperatingSystem on the same machine and maps its Version onto
        /// WindowsOperationSystem. It is not wrapped itself; Connect wraps its failures.
        /// </summary>
        internal WindowsOperationSystem GetOperationSystem()
        {
            var managementScope = GetScope(Scope, Domain, Machine, Username, Password, Authentication);
            // Switches the namespace by text replacement, which works for both forms of Scope.
            // Example: \\NODE2\root\MSCluster becomes \\NODE2\root\CIMV2.
            managementScope.Path = new ManagementPath(managementScope.Path.ToString().Replace(@"root\MSCluster", @"root\CIMV2"));
            managementScope.Connect();
            var queryObj = new ObjectQuery("select * from Win32_OperatingSystem");
            ManagementObject current = null;
            // Only the first returned object is kept. The loop breaks after taking it.
            using (var searcher = new ManagementObjectSearcher(managementScope, queryObj))
            using (var managementObjectCollection = searcher.Get())
            {
                foreach (ManagementObject mObject in managementObjectCollection)
                {
                    current = mObject;
                    break;
                }
            }
            var operationSystem = WindowsOperationSystem.Unknown;
            if (current != null)
            {
                // The first character of Version selects the case, so any version not starting
                // with 5 or 6 stays Unknown. Example: a Version beginning with 1 matches neither
                // case.
                switch (current["Version"].ToString().Substring(0, 1))
                {
                    case "5":
                        {
                            // Example: Version "5.2.3790" with ServicePackMajorVersion "2" gives
                            // Windows2003R2. Any other service pack value gives Windows2003.
                            operationSystem = current["ServicePackMajorVersion"].ToString() == "2"
                                                  ? WindowsOperationSystem.Windows2003R2
                                                  : WindowsOperationSystem.Windows2003;

                            break;
                        }
                    case "6":
                        {
                            // Example: "6.1.7601" gives Windows2008R2, and "6.0.6002" gives
                            // Windows2008. Other 6.x versions match neither test and stay Unknown.
                            if (current["Version"].ToString().Substring(0, 3) == "6.0")
                                operationSystem = WindowsOperationSystem.Windows2008;
                            if (current["Version"].ToString().Substring(0, 3) == "6.1")
                                operationSystem = WindowsOperationSystem.Windows2008R2;
                            break;
                        }
                }//end switch
            }//end if
            return operationSystem;
        }

        #endregion 
        #region Static Methods
        /// <summary>
        /// Builds and connects a new scope on every call. Nothing is cached, so each public query
        /// pays for a full connection.
        /// </summary>
        internal static ManagementScope GetScope(string scope, string domain, string machine, string userName, string password, AuthenticationLevel authenticationLevel)
        {

            var options = new ConnectionOptions
            {
                Authentication = authenticationLevel,
                
            };
            if (userName != null)
                options.Username = userName;
            if (password != null)
                options.Password = password;
            if (domain != null)
            {
                // Example: Domain "CORP" gives Authority "ntlmdomain:CORP". When Domain is null,
                // Authority keeps its default.
                options.Authority = "ntlmdomain:" + domain;
            }
            
            var managementScope = new ManagementScope(scope, options);
            // Connecting here makes an unreachable machine or refused credentials fail before any
            // query is built.
            managementScope.Connect();

            return managementScope;
        }

        /// <summary>
        /// Escapes a name for a WQL string literal: backslashes are doubled and both quote
        /// characters escaped, so no name changes the query text.
        /// </summary>
        private static string EscapeWqlLiteral(string value)
        {
            // The backslash is doubled before either quote gets its escaping backslash, so those
            // added backslashes are not doubled again. Example: a"b\c becomes a\"b\\c.
            return value.Replace(@"\", @"\\").Replace("'", @"\'").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Copies the results into a list so callers can index them and read Count more than once,
        /// then disposes the searcher and the collection. Reading collection.Count enumerates the
        /// results, and the foreach then enumerates them again.
        /// </summary>
        internal static List<ManagementObject> GetManagementObjectCollection(ManagementObjectSearcher searcher)
        {
            // The using disposes the caller's searcher, so a searcher must not be reused after it
            // has been passed in.
            using (searcher)
            using (ManagementObjectCollection collection = searcher.Get())
            {
                var searchResultsCollection = new List<ManagementObject>(collection.Count);
                foreach (ManagementObject managementObject in collection)
                {
                    searchResultsCollection.Add(managementObject);
                }
                return searchResultsCollection;
            }
        }

        /// <summary>
        /// Unboxing with (T) requires the exact stored type. A property stored as UInt32 and read
        /// as int, or a property that does not exist, returns default(T) instead of throwing.
        /// Reading a string property whose value is null gives null.
        /// </summary>
        internal static T GetPropertyValue<T>(ManagementBaseObject queryObj, string propertyName)
        {
            try
            {
                return (T)queryObj[propertyName];
            }
            catch
            {
                return default(T);
            }
        }
        
        /// <summary>
        /// Converts the raw property value with Enum.ToObject and falls back to defaultValue on
        /// failure. When the property is missing and T is a value type, GetPropertyValue returns 0,
        /// which becomes the enum member numbered 0 rather than defaultValue. A null reference
        /// value, or a TU that is not an enum, throws inside the try and yields defaultValue.
        /// </summary>
        public static TU GetPropertyEnum<T, TU>(ManagementBaseObject queryObj, string propertyName, TU defaultValue)
        {
            var res = defaultValue;
            try
            {
                res = (TU)Enum.ToObject(typeof(TU), GetPropertyValue<T>(queryObj, propertyName));
                return res;
            }
            catch
            {
                return res;
            }
        }

        public static TU[] GetPropertyArrayEnum<T, TU>(ManagementBaseObject queryObj, string propertyName)
        {
            var res = new List<TU>();
            try
            {
                return res.ToArray();
            }
            catch
            {
                return null;
            }
        }


        #endregion
    }
    #endregion 
}
