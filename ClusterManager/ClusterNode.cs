/*
 * Wraps one WMI object of class MSCluster_Node and exposes its properties as typed values. The
 * public constructor rejects any object whose path lacks the MSCluster_Node class path. It then
 * keeps the object and fills every property through LoadFromManagementObject, which reads each WMI
 * property by name through ClusterManager helpers. Callers change the publicly settable values and
 * call SaveToManagementObject, which writes a subset that depends on the OS back to the same
 * object and commits it with Put. Dispose releases the wrapped object.
 */
using System;
using System.Management;
using System.ComponentModel;
using System.Windows.Forms;
using System.ServiceProcess;

namespace TeltaTia.ClusterManager
{
    /// <summary>
    /// Cluster Node class for manage cluster services, etc
    /// </summary>
    public class ClusterNode : IDisposable 
    {
        #region constructors
        /// <summary>
        /// Instance for manage services
        /// </summary>
        private readonly ManagementObject _instance;
        public ManagementObject Instance
        {
            get { return _instance; }
        }
        /// <summary>
        /// Gives the enum properties their unknown values before anything is read. The public
        /// constructor chains here, and LoadFromManagementObject passes the same unknown values
        /// when it reads these enums.
        /// </summary>
        private ClusterNode()
        {
            NameFormat = NameFormat.NotRulesmapped;
            PowerState = PowerState.Unknown;
            ResetCapability = NodeResetCapability.Unknown;
            Status = StatusResource.Unknown;
            State = NodeState.Unknown;
            Characteristics = CharacteristicsNode.Unknown;
        }

        /// <summary>
        /// Constructos of cluster node
        /// </summary>
        /// <param name="queryObj">Object of cluster node</param>
        public ClusterNode(ManagementObject queryObj)
            :this()
        {
            // ManagementObject.ToString returns the object's path, and IndexOf does a
            // case-sensitive search in it. A path ending in
            // \root\MSCluster:MSCluster_Node.Name="NODE1" passes, while a resource or group path,
            // or one spelled \root\mscluster, raises ClusterManagerException.
            string path = queryObj.ToString();
            if (path.IndexOf("\\root\\MSCluster:MSCluster_Node") == -1)
            {
                throw new ClusterManagerException(string.Format(ClusterResources.Error_TypeClassInvalid, 
                                                            path, 
                                                            @"\root\MSCluster:MSCluster_Node"));
            }
            // The object is stored only after the path check, and the field is readonly. Instance
            // therefore keeps referring to the constructor's object even if
            // LoadFromManagementObject is later called with another one, and saving always writes
            // to this object.
            _instance = queryObj;

            LoadFromManagementObject(queryObj);
        }
        #endregion
        #region cluster node properties

        public string Caption { get; internal set; }

        public string CreationClassName { get; internal set; }

        public string[] InitialLoadInfo { get; internal set; }

        public DateTime? InstallDate {get; internal set;}

        public string LastLoadInfo {get; internal set;}

        public string Name {get; internal set;}

        public NameFormat NameFormat { get; internal set; }

        public string[] OtherIdentifyingInfo { get; internal set; }

        public string[] IdentifyingDescriptions { get; internal set; }

        public NodeDedicated[] Dedicated { get; internal set; }

        public PowerCapacity[] PowerManagementCapabilities { get; internal set; }

        public bool? PowerManagementSupported { get; internal set; }

        public PowerState PowerState { get; internal set; }

        public string PrimaryOwnerContact { get; internal set; }

        public string PrimaryOwnerName { get; internal set; }

        public NodeResetCapability ResetCapability { get; internal set; }

        public string[] Roles { get; set; }

        public StatusResource Status { get; internal set; }

        public string Description { get; set; }

        public uint NodeHighestVersion { get; internal set; }

        public uint NodeLowestVersion { get; internal set; }

        public uint MajorVersion { get; internal set; }

        public uint MinorVersion { get; internal set; }

        public uint BuildNumber { get; internal set; }

        public uint CsdVersion { get; internal set; }

        public uint? EnableEventLogReplication { get; set; }

        public string NodeInstanceId { get; internal set; }

        public NodeState State { get; set; }

        public uint Flags { get; set; }

        public CharacteristicsNode Characteristics { get; set; }

        public ClusterPrivateProperties PrivateProperties { get; set; }

        #endregion

        #region methods

        /// <summary>
        /// Load information of cluster node
        /// </summary>
        /// <param name="queryObj"></param>
        public void LoadFromManagementObject(ManagementObject queryObj)
        {
            // Overwrites every property, including the defaults set by the private constructor.
            // Scalars and arrays come from GetPropertyValue, enums from GetPropertyEnum and enum
            // arrays from GetPropertyArrayEnum. The first type argument of the enum helpers names
            // the raw WMI type (UInt32, UInt16 or string) that each value is read as.
            BuildNumber = ClusterManager.GetPropertyValue<uint>(queryObj, "BuildNumber");
            Caption = ClusterManager.GetPropertyValue<string>(queryObj, "Caption");
            Characteristics = ClusterManager.GetPropertyEnum<UInt32, CharacteristicsNode>(queryObj, "Characteristics", CharacteristicsNode.Unknown);
            CreationClassName = ClusterManager.GetPropertyValue<string>(queryObj, "CreationClassName");
            CsdVersion = ClusterManager.GetPropertyValue<uint>(queryObj, "CsdVersion");
            Dedicated = ClusterManager.GetPropertyArrayEnum<UInt16, NodeDedicated>(queryObj, "Dedicated");
            Description = ClusterManager.GetPropertyValue<string>(queryObj, "Description");
            EnableEventLogReplication = ClusterManager.GetPropertyValue<uint?>(queryObj, "EnableEventLogReplication");
            Flags = ClusterManager.GetPropertyValue<uint>(queryObj, "Flags");
            IdentifyingDescriptions = ClusterManager.GetPropertyValue<string[]>(queryObj, "IdentifyingDescriptions");
            InitialLoadInfo = ClusterManager.GetPropertyValue<string[]>(queryObj, "InitialLoadInfo");
            InstallDate = ClusterManager.GetPropertyValue<DateTime?>(queryObj, "InstallDate");
            LastLoadInfo = ClusterManager.GetPropertyValue<string>(queryObj, "LastLoadInfo");
            MajorVersion = ClusterManager.GetPropertyValue<uint>(queryObj, "MajorVersion");
            MinorVersion = ClusterManager.GetPropertyValue<uint>(queryObj, "MinorVersion");
            Name = ClusterManager.GetPropertyValue<string>(queryObj, "Name");
            NameFormat = ClusterManager.GetPropertyEnum<UInt32, NameFormat>(queryObj, "NameFormat", NameFormat.NotRulesmapped);
            NodeHighestVersion = ClusterManager.GetPropertyValue<uint>(queryObj, "NodeHighestVersion");
            NodeInstanceId = ClusterManager.GetPropertyValue<string>(queryObj, "NodeInstanceId");
            NodeLowestVersion = ClusterManager.GetPropertyValue<uint>(queryObj, "NodeLowestVersion");
            OtherIdentifyingInfo = ClusterManager.GetPropertyValue<string[]>(queryObj, "OtherIdentifyingInfo");
            PowerManagementCapabilities = ClusterManager.GetPropertyArrayEnum<UInt16, PowerCapacity>(queryObj, "PowerManagementCapabilities");
            PowerManagementSupported = ClusterManager.GetPropertyValue<bool?>(queryObj, "PowerManagementSupported");
            PowerState = ClusterManager.GetPropertyEnum<UInt16, PowerState>(queryObj, "PowerState", PowerState.Unknown);
            PrimaryOwnerContact = ClusterManager.GetPropertyValue<string>(queryObj, "PrimaryOwnerContact");
            PrimaryOwnerName = ClusterManager.GetPropertyValue<string>(queryObj, "PrimaryOwnerName");
            // Built from the whole WMI object rather than from one named property, so each load
            // replaces any earlier PrivateProperties with a new instance.
            PrivateProperties = new ClusterPrivateProperties(queryObj);
            ResetCapability = ClusterManager.GetPropertyEnum<UInt16, NodeResetCapability>(queryObj, "ResetCapability", NodeResetCapability.Unknown);
            Roles = ClusterManager.GetPropertyValue<string[]>(queryObj, "Roles");
            State = ClusterManager.GetPropertyEnum<UInt32, NodeState>(queryObj, "State", NodeState.Unknown);
            // Status is the only enum read from a string rather than an integer.
            Status = ClusterManager.GetPropertyEnum<string, StatusResource>(queryObj, "Status", StatusResource.Unknown);
        }

        /// <summary>
        /// Save object data in management object
        /// </summary>
        /// <param name="opSystem"></param>
        public void SaveToManagementObject(WindowsOperationSystem opSystem)
        {
            // Only Characteristics, Description, Flags and Roles are always written back, plus
            // PrivateProperties or EnableEventLogReplication depending on the OS. State and the
            // other loaded values are not written, even where they have public setters. The cast
            // turns the enum back into the UInt32 it was read as.
            Instance["Characteristics"] = (uint)Characteristics;
            Instance["Description"] = Description;
            Instance["Flags"] = Flags;
            // PrivateProperties is written only for Windows2008 and Windows2008R2; for any other
            // opSystem the property on the object is left as it is.
            if (opSystem == WindowsOperationSystem.Windows2008 ||
                opSystem == WindowsOperationSystem.Windows2008R2)
            {
                Instance["PrivateProperties"] = ClusterPrivateProperties.ConvertToManagementBaseObject(PrivateProperties);
            }
            Instance["Roles"] = Roles;
            // EnableEventLogReplication is written only for Windows2003 and Windows2003R2, and
            // only when it holds a value, so a null from loading leaves the WMI property
            // unchanged.
            if (opSystem == WindowsOperationSystem.Windows2003 ||
                opSystem == WindowsOperationSystem.Windows2003R2)
            {
                 if (EnableEventLogReplication.HasValue)
                 {
                    Instance["EnableEventLogReplication"] = EnableEventLogReplication;
                 }
            }
            // Put commits the assignments above to WMI; without it they change only the local
            // object. It throws ManagementException if the update is refused.
            Instance.Put();
        }
        #endregion
        #region IDisposable Members

        /// <summary>
        /// Instance still refers to the disposed object afterwards, so SaveToManagementObject
        /// should not be called after Dispose.
        /// </summary>
        public void Dispose()
        {
            if (Instance != null)
            {
                Instance.Dispose();
            }
        }
        #endregion
    }
}
