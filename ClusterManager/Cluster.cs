/*
 * Wraps one WMI MSCluster_Cluster management object as a typed settings object. The public
 * constructor checks the object's path, stores the object in _instance and fills every C# property
 * through LoadFromManagementObject, which uses the ClusterManager helpers GetPropertyValue and
 * GetPropertyEnum. A caller changes the settable properties and then calls SaveToManagementObject
 * with the target Windows version. That method copies back only the settings chosen for that
 * version and commits them with a single Put. LoadFromManagementObject can be called again on any
 * management object, but _instance never changes, so Save always writes to the object given to the
 * constructor. Dispose releases that stored object.
 */
#region Using Directives
using System;
using System.Management;
#endregion

namespace TeltaTia.ClusterManager
{
    /// <summary>
    /// Cluster Class Library
    /// http://msdn.microsoft.com/en-us/library/bb150788(VS.85).aspx
    /// </summary>
    public class Cluster : IDisposable
    {
        #region Fields
        /// <summary>
        /// Assigned only in the public constructor, after the path check has passed. Every write in
        /// SaveToManagementObject, and the final Put, goes through this object.
        /// </summary>
        private readonly ManagementObject _instance;
        #endregion Fields

        #region Properties
        /// <summary>
        /// Returns the stored reference, not a copy. Values a caller sets directly on it are
        /// committed by the next Put in SaveToManagementObject, together with the values Save
        /// assigns.
        /// </summary>
        public ManagementObject Instance
        {
            get { return _instance; }
        }

        // Read Only Properties
        public string Caption { get; internal set; }
        /// <summary>
        /// Every property with an internal setter, this one included, is filled by
        /// LoadFromManagementObject and never written by SaveToManagementObject. Changing one
        /// inside the assembly changes only the local value.
        /// </summary>
        public DateTime? InstallDate { get; internal set; }
        public StatusResource Status { get; internal set; }
        public string CreationClassName { get; internal set; }
        public string PrimaryOwnerContact { get; internal set; }
        public string PrimaryOwnerName { get; internal set; }
        public string[] Roles { get; internal set; }
        public string NameFormat { get; internal set; }
        public string[] OtherIdentifyingInfo { get; internal set; }
        public string[] IdentifyingDescriptions { get; internal set; }
        public UInt16[] Dedicated { get; internal set; }
        public UInt32 MaxNumberOfNodes { get; internal set; }
        public string Name { get; internal set; }
        public UInt16[] SecurityDescriptor { get; internal set; }
        /// <summary>
        /// QuorumArbitrationTimeMax and QuorumArbitrationTimeMin have public setters and are
        /// non-nullable. SaveToManagementObject writes both for every Windows version, inside a try
        /// block that discards any failure.
        /// </summary>
        public UInt32 QuorumArbitrationTimeMax { get; set; }
        public UInt32 QuorumArbitrationTimeMin { get; set; }
        public UInt32? ResourceDllDeadlockPeriod { get; internal set; }
        public UInt32? ClusSvcHangTimeout { get; internal set; }
        public UInt32? ClusSvcRegroupOpeningTimeout { get; internal set; }

        /// <summary>
        /// Unlike its internal-set neighbours, this setter is public. SaveToManagementObject writes
        /// it back only for Windows 2008 and 2008 R2.
        /// </summary>
        public UInt32? PlumbAllCrossSubnetRoutes { get; set; }
        public UInt32? ClusSvcRegroupStageTimeout { get; internal set; }
        public UInt32? ClusSvcRegroupPruningTimeout { get; internal set; }
        public UInt32? ClusSvcRegroupTickInMilliseconds { get; internal set; }

        // Read/Write Properties
        public string Description { get; set; }
        public string MaintenanceFile { get; set; }
        public string[] AdminExtensions { get; set; }
        public string[] GroupAdminExtensions { get; set; }
        public string[] NodeAdminExtensions { get; set; }
        public string[] ResourceAdminExtensions { get; set; }
        public string[] ResourceTypeAdminExtensions { get; set; }
        public string[] NetworkAdminExtensions { get; set; }
        public string[] NetworkInterfaceAdminExtensions { get; set; }
        public UInt32? QuorumLogFileSize { get; set; }
        /// <summary>
        /// Load sets this only when the text reads as Majority or NoMajority, or resets it to
        /// Unknown when reading fails. SaveToManagementObject never writes it.
        /// </summary>
        public QuorumTypeEnum QuorumType { get; internal set; }
        public string QuorumPath { get; internal set; }
        public string[] NetworkPriorities { get; set; }
        public UInt32 DefaultNetworkRole { get; set; }
        public UInt32? EnableEventLogReplication { get; set; }
        public UInt32? BackupInProgress { get; set; }
        public UInt32? RequestReplyTimeout { get; set; }
        /// <summary>
        /// Each call to LoadFromManagementObject replaces this with a new wrapper built from the
        /// given object. It is written back only for Windows 2008 and 2008 R2, after conversion.
        /// </summary>
        public ClusterPrivateProperties PrivateProperties { get; set; }
        public UInt32? WitnessRestartInterval { get; set; }
        public LevelSecurity SecurityLevel { get; internal set; }
        public UInt32? WitnessDatabaseWriteTimeout { get; set; }
        public UInt32? AddEvictDelay { get; set; }
        public FixQuorumState FixQuorum { get; internal set; }
        public IgnorePersistentState IgnorePersistentStateOnStartup { get; internal set; }
        public UInt32? ClusterLogSize { get; set; }
        public UInt32? ClusterLogLevel { get; set; }
        public UInt32? LogResourceControls { get; set; }
        public UInt32? HangRecoveryAction { get; set; }
        public UInt32? SameSubnetDelay { get; set; }
        public UInt32? CrossSubnetDelay { get; set; }
        public UInt32? SameSubnetThreshold { get; set; }
        public UInt32? CrossSubnetThreshold { get; set; }
        public UInt32? ClusterGroupWaitDelay { get; set; }
        public UInt32? ShutdownTimeoutInMinutes { get; set; }
        public string SharedVolumesRoot { get; internal set; }
        /// <summary>
        /// Public setter. On Windows 2008 R2, SaveToManagementObject writes it as its underlying
        /// UInt32 value.
        /// </summary>
        public SharedVolumes EnableSharedVolumes { get; set; }
        public string[] SharedVolumeCompatibleFilters { get; set; }
        public string[] SharedVolumeIncompatibleFilters { get; set; }
        public UInt32? RootMemoryReserved { get; set; }
        #endregion Properties

        /// <summary>
        /// Enum-typed properties start as Unknown so that a value the load step cannot map leaves a
        /// defined state instead of the enum's zero value. Only the public constructor reaches this
        /// constructor.
        /// </summary>
        private Cluster()
        {
            Status = StatusResource.Unknown;
            // Of these four defaults, only QuorumType can reach a caller. Load always assigns
            // Status, FixQuorum and EnableSharedVolumes through GetPropertyEnum, but it leaves
            // QuorumType untouched when the text matches neither known value.
            QuorumType = QuorumTypeEnum.Unknown;
            FixQuorum = FixQuorumState.Unknown;
            EnableSharedVolumes = SharedVolumes.Unknown;
        }

        /// <summary>
        /// Cluster Class Library 
        /// http://msdn.microsoft.com/en-us/library/bb150789(VS.85).aspx
        /// </summary>
        /// <param name="queryObj">ManagementObject.</param>
        public Cluster(ManagementObject queryObj)
            : this()
        {
            // ToString on a ManagementObject returns its path, so this check accepts only objects
            // whose path names the MSCluster_Cluster class in the root\MSCluster namespace. Any
            // other object throws here, before _instance is set or any property is read.
            string path = queryObj.ToString();
            // This is a case-sensitive substring test anywhere in the path. A path such as
            // \\N1\root\MSCluster:MSCluster_Cluster.Name="C1" passes, while a path for
            // MSCluster_Node or one written entirely in upper case fails. A null queryObj throws a
            // NullReferenceException on the ToString call above, so it never reaches this test.
            if (path.IndexOf(@"\root\MSCluster:MSCluster_Cluster") == -1)
            {
                // The resource message is formatted with the path that was received and the class
                // path that was expected, so the caller can see which object was rejected.
                throw new ClusterManagerException(string.Format(
                    ClusterResources.Error_TypeClassInvalid, path, @"\root\MSCluster:MSCluster_Cluster"));
            }

            // Load reads from its parameter, not from Instance. Any exception it throws leaves the
            // constructor, so the caller never receives a half-filled Cluster.
            this._instance = queryObj;
            this.LoadFromManagementObject(queryObj);
        }

        /// <summary>
        /// Load Cluster details
        /// </summary>
        public void LoadFromManagementObject(ManagementObject queryObj)
        {
            // Every property is reassigned on each call, in alphabetical order of name. Unlike the
            // constructor, this method does not check that queryObj is a cluster object. If a
            // different object is passed later, a following Save copies its values into the object
            // stored at construction.
            this.AddEvictDelay = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "AddEvictDelay");
            this.AdminExtensions = ClusterManager.GetPropertyValue<string[]>(queryObj,
                "AdminExtensions");
            this.BackupInProgress = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "BackupInProgress");
            this.Caption = ClusterManager.GetPropertyValue<string>(queryObj, "Caption");
            this.ClusSvcHangTimeout = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "ClusSvcHangTimeout");
            this.ClusSvcRegroupOpeningTimeout = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "ClusSvcRegroupOpeningTimeout");
            this.ClusSvcRegroupPruningTimeout = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "ClusSvcRegroupPruningTimeout");
            this.ClusSvcRegroupStageTimeout = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "ClusSvcRegroupStageTimeout");
            this.ClusSvcRegroupTickInMilliseconds = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "ClusSvcRegroupTickInMilliseconds");
            this.ClusterGroupWaitDelay = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "ClusterGroupWaitDelay");
            this.ClusterLogLevel = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "ClusterLogLevel");
            this.ClusterLogSize = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "ClusterLogSize");
            this.CreationClassName = ClusterManager.GetPropertyValue<string>(queryObj,
                "CreationClassName");
            this.CrossSubnetDelay = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "CrossSubnetDelay");
            this.CrossSubnetThreshold = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "CrossSubnetThreshold");
            this.Dedicated = ClusterManager.GetPropertyValue<UInt16[]>(queryObj,
                "Dedicated");
            // DefaultNetworkRole is read as a non-nullable UInt32, as are MaxNumberOfNodes and the
            // two arbitration times, so no null can stand for an absent value here.
            // SaveToManagementObject writes DefaultNetworkRole for every version.
            this.DefaultNetworkRole = ClusterManager.GetPropertyValue<UInt32>(queryObj,
                "DefaultNetworkRole");
            this.Description = ClusterManager.GetPropertyValue<string>(queryObj, "Description");
            this.EnableEventLogReplication = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "EnableEventLogReplication");
            // Enum properties go through GetPropertyEnum with Unknown as the fallback.
            // EnableSharedVolumes, FixQuorum, IgnorePersistentStateOnStartup and SecurityLevel are
            // read as UInt32, while Status, further down, is read as a string.
            this.EnableSharedVolumes = ClusterManager.GetPropertyEnum<UInt32, SharedVolumes>(
                queryObj, "EnableSharedVolumes", SharedVolumes.Unknown);
            this.FixQuorum = ClusterManager.GetPropertyEnum<UInt32, FixQuorumState>(
                queryObj, "FixQuorum", FixQuorumState.Unknown);
            this.GroupAdminExtensions = ClusterManager.GetPropertyValue<string[]>(queryObj,
                "GroupAdminExtensions");
            this.HangRecoveryAction = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "HangRecoveryAction");
            this.IdentifyingDescriptions = ClusterManager.GetPropertyValue<string[]>(queryObj,
                "IdentifyingDescriptions");
            this.IgnorePersistentStateOnStartup = ClusterManager.GetPropertyEnum<UInt32, IgnorePersistentState>(
                queryObj, "IgnorePersistentStateOnStartup", IgnorePersistentState.Unknown);
            // Read as a nullable DateTime, so any conversion from the management value is left to
            // the GetPropertyValue helper.
            this.InstallDate = ClusterManager.GetPropertyValue<DateTime?>(queryObj, "InstallDate");
            this.LogResourceControls = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "LogResourceControls");
            this.MaintenanceFile = ClusterManager.GetPropertyValue<string>(queryObj, "MaintenanceFile");
            this.MaxNumberOfNodes = ClusterManager.GetPropertyValue<UInt32>(queryObj, "MaxNumberOfNodes");
            this.Name = ClusterManager.GetPropertyValue<string>(queryObj, "Name");
            this.NameFormat = ClusterManager.GetPropertyValue<string>(queryObj, "NameFormat");
            this.NetworkAdminExtensions = ClusterManager.GetPropertyValue<string[]>(queryObj,
                "NetworkAdminExtensions");
            this.NetworkInterfaceAdminExtensions = ClusterManager.GetPropertyValue<string[]>(queryObj,
                "NetworkInterfaceAdminExtensions");
            this.NetworkPriorities = ClusterManager.GetPropertyValue<string[]>(queryObj, "NetworkPriorities");
            this.NodeAdminExtensions = ClusterManager.GetPropertyValue<string[]>(queryObj, "NodeAdminExtensions");
            this.OtherIdentifyingInfo = ClusterManager.GetPropertyValue<string[]>(queryObj, "OtherIdentifyingInfo");
            this.PlumbAllCrossSubnetRoutes = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "PlumbAllCrossSubnetRoutes");
            this.PrimaryOwnerContact = ClusterManager.GetPropertyValue<string>(queryObj, "PrimaryOwnerContact");
            this.PrimaryOwnerName = ClusterManager.GetPropertyValue<string>(queryObj, "PrimaryOwnerName");
            // The private properties are built from the same management object. On Windows 2008
            // and 2008 R2 they are converted back and written in SaveToManagementObject.
            this.PrivateProperties = new ClusterPrivateProperties(queryObj);
            // Both arbitration times are loaded unconditionally. SaveToManagementObject writes
            // them for every version, including Windows 2003, where most other settings differ.
            this.QuorumArbitrationTimeMax = ClusterManager.GetPropertyValue<UInt32>(queryObj, "QuorumArbitrationTimeMax");
            this.QuorumArbitrationTimeMin = ClusterManager.GetPropertyValue<UInt32>(queryObj, "QuorumArbitrationTimeMin");
            this.QuorumLogFileSize = ClusterManager.GetPropertyValue<UInt32?>(queryObj, "QuorumLogFileSize");
            this.QuorumPath = ClusterManager.GetPropertyValue<string>(queryObj, "QuorumPath");
            // QuorumType arrives as free text. It is upper-cased and its spaces are removed before
            // matching, so "No Majority" and "nomajority" both become "NOMAJORITY". Any other text
            // leaves QuorumType unchanged. On first load that is Unknown from the constructor; on
            // a later reload it keeps the previous value.
            try
            {
                // The read sits inside the try block, so a failure in the helper lands in the
                // catch below rather than leaving the method.
                string quorumType = ClusterManager.GetPropertyValue<string>(queryObj,
                    "QuorumType");
                // Null or empty text skips the switch entirely, so QuorumType keeps its prior
                // value, as it does for unmatched text.
                if (!string.IsNullOrEmpty(quorumType))
                {
                    string qt = quorumType.ToUpper().Replace(" ", "");
                    // For example, "Node Majority" becomes "NODEMAJORITY". That matches no case,
                    // so QuorumType stays Unknown on first load.
                    switch (qt)
                    {
                        case "MAJORITY":
                            this.QuorumType = QuorumTypeEnum.Majority;
                            break;

                        case "NOMAJORITY":
                            this.QuorumType = QuorumTypeEnum.NoMajority;
                            break;
                    }
                }
            }
            catch
            {
                // Any exception here, from reading or from the string calls, resets QuorumType to
                // Unknown. Text that merely fails to match keeps the previous value instead.
                this.QuorumType = QuorumTypeEnum.Unknown;
            }
            this.RequestReplyTimeout = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "RequestReplyTimeout");
            this.ResourceAdminExtensions = ClusterManager.GetPropertyValue<string[]>(queryObj,
                "ResourceAdminExtensions");
            this.ResourceDllDeadlockPeriod = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "ResourceDllDeadlockPeriod");
            this.ResourceTypeAdminExtensions = ClusterManager.GetPropertyValue<string[]>(queryObj,
                "ResourceTypeAdminExtensions");
            this.Roles = ClusterManager.GetPropertyValue<string[]>(queryObj, "Roles");
            this.RootMemoryReserved = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "RootMemoryReserved");
            this.SameSubnetDelay = ClusterManager.GetPropertyValue<UInt32?>(queryObj, "SameSubnetDelay");
            this.SameSubnetThreshold = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "SameSubnetThreshold");
            // The management property name has an underscore, "Security_Descriptor", unlike the C#
            // property name. Keep the string as it is.
            this.SecurityDescriptor = ClusterManager.GetPropertyValue<UInt16[]>(queryObj, "Security_Descriptor");
            // SecurityLevel is loaded but never written back; it has an internal setter and
            // appears nowhere in SaveToManagementObject.
            this.SecurityLevel = ClusterManager.GetPropertyEnum<UInt32, LevelSecurity>(
                queryObj, "SecurityLevel", LevelSecurity.Unknown);
            this.SharedVolumeCompatibleFilters = ClusterManager.GetPropertyValue<string[]>(queryObj,
                "SharedVolumeCompatibleFilters");
            this.SharedVolumeIncompatibleFilters = ClusterManager.GetPropertyValue<string[]>(queryObj,
                "SharedVolumeIncompatibleFilters");
            this.SharedVolumesRoot = ClusterManager.GetPropertyValue<string>(queryObj, "SharedVolumesRoot");
            this.ShutdownTimeoutInMinutes = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "ShutdownTimeoutInMinutes");
            // Status is not written back by SaveToManagementObject. Each reload recomputes it from
            // the given object, falling back to Unknown.
            this.Status = ClusterManager.GetPropertyEnum<string, StatusResource>(queryObj,
                "Status", StatusResource.Unknown);
            this.WitnessDatabaseWriteTimeout = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "WitnessDatabaseWriteTimeout");
            this.WitnessRestartInterval = ClusterManager.GetPropertyValue<UInt32?>(queryObj,
                "WitnessRestartInterval");
        }

        /// <summary>
        /// Save Cluster details
        /// </summary>
        public void SaveToManagementObject(WindowsOperationSystem opSystem)
        {
            // The Windows 2008 R2 only settings are AddEvictDelay, BackupInProgress,
            // ClusterGroupWaitDelay, EnableSharedVolumes, LogResourceControls, RootMemoryReserved,
            // the shared volume filters, ShutdownTimeoutInMinutes and WitnessDatabaseWriteTimeout.
            if (opSystem == WindowsOperationSystem.Windows2008R2)
            {
                // Each setting is tested against opSystem by plain equality. Windows 2008 writes
                // 15 settings: ClusterLogLevel, ClusterLogSize, the two cross-subnet values,
                // DefaultNetworkRole, Description, HangRecoveryAction, PlumbAllCrossSubnetRoutes,
                // PrivateProperties, the two arbitration times, RequestReplyTimeout, the two
                // same-subnet values and WitnessRestartInterval. Windows 2008 R2 adds 10 more, for
                // 25. Windows 2003 and 2003 R2 write 15: 11 of their own plus the four
                // unconditional settings. Any other value writes only those four.
                this.Instance["AddEvictDelay"] = this.AddEvictDelay;
            }

            // The Windows 2003 and 2003 R2 only settings are the admin extension lists,
            // EnableEventLogReplication, MaintenanceFile, NetworkPriorities and QuorumLogFileSize.
            // None of them is written for 2008 or later.
            if (opSystem == WindowsOperationSystem.Windows2003 || opSystem == WindowsOperationSystem.Windows2003R2)
            {
                // The seven admin extension lists are written only for Windows 2003 and 2003 R2.
                // Their values stay on the stored object for other versions, whatever the local
                // properties hold.
                this.Instance["AdminExtensions"] = this.AdminExtensions;
            }

            if (opSystem == WindowsOperationSystem.Windows2008R2)
            {
                this.Instance["BackupInProgress"] = this.BackupInProgress;
            }

            if (opSystem == WindowsOperationSystem.Windows2008R2)
            {
                this.Instance["ClusterGroupWaitDelay"] = this.ClusterGroupWaitDelay;
            }

            // The 2008 and 2008 R2 blocks are separate ifs rather than one grouped block, so each
            // setting can be moved between version sets on its own. No assignment depends on
            // another, because nothing is sent until Put.
            if (opSystem == WindowsOperationSystem.Windows2008 || opSystem == WindowsOperationSystem.Windows2008R2)
            {
                this.Instance["ClusterLogLevel"] = this.ClusterLogLevel;
            }

            if (opSystem == WindowsOperationSystem.Windows2008 || opSystem == WindowsOperationSystem.Windows2008R2)
            {
                this.Instance["ClusterLogSize"] = this.ClusterLogSize;
            }

            if (opSystem == WindowsOperationSystem.Windows2008 || opSystem == WindowsOperationSystem.Windows2008R2)
            {
                this.Instance["CrossSubnetDelay"] = this.CrossSubnetDelay;
            }

            if (opSystem == WindowsOperationSystem.Windows2008 || opSystem == WindowsOperationSystem.Windows2008R2)
            {
                this.Instance["CrossSubnetThreshold"] = this.CrossSubnetThreshold;
            }

            // These two settings are written for every version, including any value of opSystem
            // that no other condition matches.
            this.Instance["DefaultNetworkRole"] = this.DefaultNetworkRole;
            // Description and the other properties are assigned into the stored object as they
            // are. No range or null check happens in this class before Put.
            this.Instance["Description"] = this.Description;

            if (opSystem == WindowsOperationSystem.Windows2003 || opSystem == WindowsOperationSystem.Windows2003R2)
            {
                this.Instance["EnableEventLogReplication"] = this.EnableEventLogReplication;
            }

            if (opSystem == WindowsOperationSystem.Windows2008R2)
            {
                // The enum is written as its underlying UInt32 number, because the management
                // property is numeric. If it is still Unknown, the number behind Unknown is the
                // value written.
                this.Instance["EnableSharedVolumes"] = (UInt32)this.EnableSharedVolumes;
            }

            if (opSystem == WindowsOperationSystem.Windows2003 || opSystem == WindowsOperationSystem.Windows2003R2)
            {
                this.Instance["GroupAdminExtensions"] = this.GroupAdminExtensions;
            }

            if (opSystem == WindowsOperationSystem.Windows2008 || opSystem == WindowsOperationSystem.Windows2008R2)
            {
                this.Instance["HangRecoveryAction"] = this.HangRecoveryAction;
            }

            if (opSystem == WindowsOperationSystem.Windows2008R2)
            {
                this.Instance["LogResourceControls"] = this.LogResourceControls;
            }

            if (opSystem == WindowsOperationSystem.Windows2003 || opSystem == WindowsOperationSystem.Windows2003R2)
            {
                this.Instance["MaintenanceFile"] = this.MaintenanceFile;
            }

            if (opSystem == WindowsOperationSystem.Windows2003 || opSystem == WindowsOperationSystem.Windows2003R2)
            {
                this.Instance["NetworkAdminExtensions"] = this.NetworkAdminExtensions;
            }

            if (opSystem == WindowsOperationSystem.Windows2003 || opSystem == WindowsOperationSystem.Windows2003R2)
            {
                this.Instance["NetworkInterfaceAdminExtensions"] = this.NetworkInterfaceAdminExtensions;
            }

            if (opSystem == WindowsOperationSystem.Windows2003 || opSystem == WindowsOperationSystem.Windows2003R2)
            {
                this.Instance["NetworkPriorities"] = this.NetworkPriorities;
            }

            if (opSystem == WindowsOperationSystem.Windows2003 || opSystem == WindowsOperationSystem.Windows2003R2)
            {
                this.Instance["NodeAdminExtensions"] = this.NodeAdminExtensions;
            }

            if (opSystem == WindowsOperationSystem.Windows2008 || opSystem == WindowsOperationSystem.Windows2008R2)
            {
                this.Instance["PlumbAllCrossSubnetRoutes"] = this.PlumbAllCrossSubnetRoutes;
            }

            // PrivateProperties is written only for Windows 2008 and 2008 R2, although Load
            // rebuilds it for every version.
            if (opSystem == WindowsOperationSystem.Windows2008 || opSystem == WindowsOperationSystem.Windows2008R2)
            {
                // The private properties are converted into a management base object before
                // assignment. The Instance property cannot take the ClusterPrivateProperties
                // wrapper itself.
                this.Instance["PrivateProperties"] = ClusterPrivateProperties.ConvertToManagementBaseObject(this.PrivateProperties);
            }

            // An exception while setting either arbitration time is swallowed, so Put below still
            // runs for the other settings. If Max fails, Min is not assigned either.
            try
            {
                // These two assignments sit outside every version test, so together with
                // DefaultNetworkRole and Description they form the four settings written for every
                // opSystem value.
                this.Instance["QuorumArbitrationTimeMax"] = this.QuorumArbitrationTimeMax;
                this.Instance["QuorumArbitrationTimeMin"] = this.QuorumArbitrationTimeMin;
            }
            catch { }

            // QuorumLogFileSize is loaded for every version but written only for the Windows 2003
            // family.
            if (opSystem == WindowsOperationSystem.Windows2003 || opSystem == WindowsOperationSystem.Windows2003R2)
            {
                this.Instance["QuorumLogFileSize"] = this.QuorumLogFileSize;
            }

            if (opSystem == WindowsOperationSystem.Windows2008 || opSystem == WindowsOperationSystem.Windows2008R2)
            {
                this.Instance["RequestReplyTimeout"] = this.RequestReplyTimeout;
            }

            if (opSystem == WindowsOperationSystem.Windows2003 || opSystem == WindowsOperationSystem.Windows2003R2)
            {
                this.Instance["ResourceAdminExtensions"] = this.ResourceAdminExtensions;
            }

            if (opSystem == WindowsOperationSystem.Windows2003 || opSystem == WindowsOperationSystem.Windows2003R2)
            {
                this.Instance["ResourceTypeAdminExtensions"] = this.ResourceTypeAdminExtensions;
            }

            if (opSystem == WindowsOperationSystem.Windows2008R2)
            {
                this.Instance["RootMemoryReserved"] = this.RootMemoryReserved;
            }

            if (opSystem == WindowsOperationSystem.Windows2008 || opSystem == WindowsOperationSystem.Windows2008R2)
            {
                this.Instance["SameSubnetDelay"] = this.SameSubnetDelay;
            }

            if (opSystem == WindowsOperationSystem.Windows2008 || opSystem == WindowsOperationSystem.Windows2008R2)
            {
                this.Instance["SameSubnetThreshold"] = this.SameSubnetThreshold;
            }

            // Both shared volume filter lists, like EnableSharedVolumes above, are written only
            // when opSystem is exactly Windows2008R2.
            if (opSystem == WindowsOperationSystem.Windows2008R2)
            {
                this.Instance["SharedVolumeCompatibleFilters"] = this.SharedVolumeCompatibleFilters;
            }

            if (opSystem == WindowsOperationSystem.Windows2008R2)
            {
                this.Instance["SharedVolumeIncompatibleFilters"] = this.SharedVolumeIncompatibleFilters;
            }

            if (opSystem == WindowsOperationSystem.Windows2008R2)
            {
                this.Instance["ShutdownTimeoutInMinutes"] = this.ShutdownTimeoutInMinutes;
            }

            if (opSystem == WindowsOperationSystem.Windows2008R2)
            {
                this.Instance["WitnessDatabaseWriteTimeout"] = this.WitnessDatabaseWriteTimeout;
            }

            // WitnessRestartInterval is the last version-gated write. Everything assigned above is
            // sent together by the single Put that follows.
            if (opSystem == WindowsOperationSystem.Windows2008 || opSystem == WindowsOperationSystem.Windows2008R2)
            {
                this.Instance["WitnessRestartInterval"] = this.WitnessRestartInterval;
            }

            // Nothing reaches the cluster until this call. The assignments above only change the
            // local copy. If Put fails, none of the changes are saved, and the exception goes to
            // the caller.
            this.Instance.Put();
        }

        /// <summary>
        /// Disposes the wrapped management object. After this, neither Instance nor
        /// SaveToManagementObject should be used.
        /// </summary>
        public void Dispose()
        {
            // The constructor calls ToString on queryObj before storing it, so a constructed
            // Cluster always holds a non-null object here. The check does not stop a second
            // Dispose call from disposing the wrapped object again.
            if (this.Instance != null)
            {
                this.Instance.Dispose();
            }
        }
    }
}
