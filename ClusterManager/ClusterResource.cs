/*
 * Wraps one cluster resource read over WMI. The constructor rejects any object whose path lacks
 * the MSCluster_Resource class and keeps the object in Instance. LoadFromManagementObject then
 * copies every WMI property into typed properties. Callers edit the publicly settable ones, and
 * SaveToManagementObject writes them back to Instance and commits them with one Put. Dispose
 * releases the two disposable objects this class holds: PrivateProperties and Instance.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace TeltaTia.ClusterManager
{
    /// <summary>
    /// Wraps one MSCluster_Resource WMI instance, copying its properties in and writing the
    /// editable ones back.
    /// </summary>
    public class ClusterResource : IDisposable
    { 
        /// <summary>
        /// Readonly and assigned only in the public constructor. LoadFromManagementObject can read
        /// from a different object, but saves always go to this one.
        /// </summary>
        private readonly ManagementObject _instance;
    
        /// <summary>
        /// This is the only target of SaveToManagementObject, so its property values reflect edits
        /// only after a save.
        /// </summary>
        public ManagementObject Instance
        {
            // Disposing this object also disposes this ManagementObject, so callers must not keep
            // using it afterwards.
            get { return _instance; }
        }
      
        /// <summary>
        /// Properties with an internal setter are read from WMI but never written by
        /// SaveToManagementObject. Every publicly settable property is written back, though four of
        /// them only on certain Windows versions.
        /// </summary>
        public string Caption { get; internal set; }
        public DateTime? InstallDate { get; internal set; }
        public StatusResource Status { get; internal set; }
        public uint Flags { get; set; }
        public CharacteristicsResource Characteristics { get; set; }
        public string Name { get; internal set; }
        public string Description { get; set; }
        /// <summary>
        /// Written back only when saving for Windows2003 or Windows2003R2.
        /// </summary>
        public string DebugPrefix { get; set; }
        public uint IsAlivePollInterval { get; set; }
        public uint LooksAlivePollInterval { get; set; }
        /// <summary>
        /// Nullable, and written back only for Windows2008 or Windows2008R2, as are
        /// MonitorProcessId and DeadlockTimeout.
        /// </summary>
        public uint? PendingTimeout { get; set; }
        public uint? MonitorProcessId { get; set; }
        public bool PersistentState { get; set; }
        public RestartAct RestartAction { get; set; }
        public uint RestartPeriod { get; set; }
        public uint RestartThreshold { get; set; }
        public uint RetryPeriodOnFailure { get; set; }
        public bool SeparateMonitor { get; set; }
        
        /// <summary>
        /// A backing field is needed because the Type setter has a side effect on WindowsType.
        /// </summary>
        private string _typeresource;
        public string Type 
        {
            get { return _typeresource; }
            set
            {
                _typeresource = value;
                // Setting Type also recomputes WindowsType, so the two always change together.
                WindowsType = ResourceTypeNamesConstants.ConvertToWindowsResourceType(value);
            } 
        }

        /// <summary>
        /// SaveToManagementObject passes this together with Type to rebuild the type name it
        /// writes.
        /// </summary>
        public WindowsResourcetype WindowsType { get; internal set; }
    
        public StateResources State { get; internal set; }
        public string InternalState { get; internal set; }
        public uint ResourceClass { get; set; }
        public uint Subclass { get; set; }
        /// <summary>
        /// Disposed when a reload replaces it and in Dispose, so it should not be used after
        /// either.
        /// </summary>
        public ClusterPrivateProperties PrivateProperties { get; set; }
        public string[] CryptoCheckpoints { get; internal set; }
        public string[] RegistryCheckpoints { get; internal set; }
        public bool QuorumCapable { get; set; }
        public bool LocalQuorumCapable { get; set; }
        public bool DeleteRequiresAllNodes { get; set; }
        public bool CoreResource { get; set; }
        public uint? DeadlockTimeout { get; set; }
        public string ResourceSpecificStatus { get; internal set; }
        public uint? RestartDelay { get; internal set; }
        public bool? IsClusterSharedVolume { get; internal set; }
      
        /// <summary>
        /// Starts the enum properties at their unknown values until WMI data is loaded.
        /// </summary>
        private ClusterResource()
        {
            // These defaults survive only until the public constructor's load overwrites them; the
            // private constructor is reached only through this() chaining.
            Characteristics = CharacteristicsResource.Unknown;
            RestartAction = RestartAct.StateUnknown;
            State = StateResources.StateUnknown;
        }
        /// <summary>
        /// this() runs first, so the enum defaults are set even when the path check below throws.
        /// </summary>
        public ClusterResource(ManagementObject queryObj) : this()
        {
          
            // The object path text is checked because only MSCluster_Resource instances may be
            // wrapped; any other class throws before the instance is stored.
            var path = queryObj.ToString();
            // For example, a path for \root\MSCluster:MSCluster_Node lacks this text and throws,
            // with the exception message naming both the actual path and the expected one.
            if(path.IndexOf(@"\root\MSCluster:MSCluster_Resource") == -1)
                    throw new ClusterManagerException(String.Format(ClusterResources.Error_TypeClassInvalid,path,@"\root\MSCluster:MSCluster_Resource"));

            // The instance is stored before loading, so Instance is set even if a property read
            // fails.
            _instance = queryObj;
            LoadFromManagementObject(queryObj);
        }
        /// <summary>
        /// Overwrites every property from the given object, disposing the PrivateProperties it
        /// replaces; it does not replace Instance, which save still writes to.
        /// </summary>
        public void LoadFromManagementObject(ManagementObject queryObj)
        {   
            // Values are read in alphabetical order of their WMI names. Only the PrivateProperties
            // swap and the final Type assignment do more than store a value.
            Caption = ClusterManager.GetPropertyValue<string>(queryObj, "Caption");
            // The enum reads name the raw WMI type (uint here) and a fallback value. Status is the
            // only enum read from a string.
            Characteristics = ClusterManager.GetPropertyEnum <uint, CharacteristicsResource>(queryObj, "Characteristics", CharacteristicsResource.Unknown);
            CoreResource = ClusterManager.GetPropertyValue<bool>(queryObj, "CoreResource");
            CryptoCheckpoints = ClusterManager.GetPropertyValue<string[]>(queryObj, "CryptoCheckpoints");
            DeadlockTimeout = ClusterManager.GetPropertyValue<uint?>(queryObj, "DeadlockTimeout");
            DebugPrefix = ClusterManager.GetPropertyValue<string>(queryObj, "DebugPrefix");
            DeleteRequiresAllNodes = ClusterManager.GetPropertyValue<bool>(queryObj, "DeleteRequiresAllNodes");
            Description = ClusterManager.GetPropertyValue<string>(queryObj, "Description");
            Flags = ClusterManager.GetPropertyValue<uint>(queryObj, "Flags");
            InstallDate = ClusterManager.GetPropertyValue<DateTime?>(queryObj, "InstallDate");
            InternalState = ClusterManager.GetPropertyValue<string>(queryObj, "InternalState");
            IsAlivePollInterval = ClusterManager.GetPropertyValue<uint>(queryObj, "IsAlivePollInterval");
            IsClusterSharedVolume = ClusterManager.GetPropertyValue<bool?>(queryObj, "IsClusterSharedVolume");
            LocalQuorumCapable = ClusterManager.GetPropertyValue<bool>(queryObj, "LocalQuorumCapable");
            LooksAlivePollInterval = ClusterManager.GetPropertyValue<uint>(queryObj, "LooksAlivePollInterval");
            MonitorProcessId = ClusterManager.GetPropertyValue<uint?>(queryObj, "MonitorProcessId");
            Name = ClusterManager.GetPropertyValue<string>(queryObj, "Name");
            PendingTimeout = ClusterManager.GetPropertyValue<uint?>(queryObj, "PendingTimeout");
            PersistentState = ClusterManager.GetPropertyValue<bool>(queryObj, "PersistentState");
            // On the first load from the constructor this is still null, so only later reloads
            // dispose the previous object.
            if (PrivateProperties != null)
                PrivateProperties.Dispose();
            // Built from the same object as the other properties, so it matches the values just
            // loaded.
            PrivateProperties = new ClusterPrivateProperties(queryObj);
            QuorumCapable = ClusterManager.GetPropertyValue<bool>(queryObj, "QuorumCapable");
            RegistryCheckpoints = ClusterManager.GetPropertyValue<string[]>(queryObj, "RegistryCheckpoints");
            ResourceClass = ClusterManager.GetPropertyValue<uint>(queryObj, "ResourceClass");
            ResourceSpecificStatus = ClusterManager.GetPropertyValue<string>(queryObj, "ResourceSpecificStatus");
            RestartAction = ClusterManager.GetPropertyEnum<uint,RestartAct>(queryObj, "RestartAction", RestartAct.StateUnknown);
            RestartDelay = ClusterManager.GetPropertyValue<uint?>(queryObj, "RestartDelay");
            RestartPeriod = ClusterManager.GetPropertyValue<uint>(queryObj, "RestartPeriod");
            RestartThreshold = ClusterManager.GetPropertyValue<uint>(queryObj, "RestartThreshold");
            RetryPeriodOnFailure = ClusterManager.GetPropertyValue<uint>(queryObj, "RetryPeriodOnFailure");
            SeparateMonitor = ClusterManager.GetPropertyValue<bool>(queryObj, "SeparateMonitor");
            // The fallback here is StateResources.Unknown, while the constructor default is
            // StateUnknown.
            State = ClusterManager.GetPropertyEnum<uint, StateResources>(queryObj, "State", StateResources.Unknown);
            // Status has no setter outside the assembly and is never written back, so it only
            // reflects the last load.
            Status = ClusterManager.GetPropertyEnum<string, StatusResource>(queryObj, "Status", StatusResource.Unknown);
            Subclass = ClusterManager.GetPropertyValue<uint>(queryObj, "Subclass");
            // Set last through the Type setter so WindowsType follows the loaded type name.
            Type = ClusterManager.GetPropertyValue<string>(queryObj, "Type");
        }
        /// <summary>
        /// Properties that exist only on some Windows versions are written only for those versions;
        /// Put uses UpdateOnly, so it never creates a new resource.
        /// </summary>
        public void SaveToManagementObject(WindowsOperationSystem opSystem)
        {
            // Any COMException from the property assignments or from Put reaches the catch below.
            try
            {
                // Enums are cast back to uint, the same raw type they were read as with
                // GetPropertyEnum<uint, ...>.
                Instance["Characteristics"] = (uint)Characteristics;
                Instance["CoreResource"] = CoreResource;
                // For Windows2008R2, DeadlockTimeout, MonitorProcessId and PendingTimeout are
                // written and DebugPrefix is skipped. For Windows2003 the reverse holds, and any
                // other value skips all four.
                if (opSystem == WindowsOperationSystem.Windows2008 || opSystem == WindowsOperationSystem.Windows2008R2)
                    Instance["DeadlockTimeout"] = DeadlockTimeout;
                
                if (opSystem == WindowsOperationSystem.Windows2003 || opSystem == WindowsOperationSystem.Windows2003R2)
                    Instance["DebugPrefix"] = DebugPrefix;
                
                Instance["DeleteRequiresAllNodes"] = DeleteRequiresAllNodes;
                Instance["Description"] = Description;
                Instance["Flags"] = Flags;
                Instance["IsAlivePollInterval"] = IsAlivePollInterval;
                Instance["LocalQuorumCapable"] = LocalQuorumCapable;
                Instance["LooksAlivePollInterval"] = LooksAlivePollInterval;

                if (opSystem == WindowsOperationSystem.Windows2008 || opSystem == WindowsOperationSystem.Windows2008R2)
                    Instance["MonitorProcessId"] = MonitorProcessId;
                
                if (opSystem == WindowsOperationSystem.Windows2008 || opSystem == WindowsOperationSystem.Windows2008R2)
                    Instance["PendingTimeout"] = PendingTimeout;
                
                Instance["PersistentState"] = PersistentState;
                // The helper turns the wrapper back into a value WMI can store in the embedded
                // property.
                Instance["PrivateProperties"] = ClusterPrivateProperties.ConvertToManagementBaseObject(PrivateProperties);
                Instance["QuorumCapable"] = QuorumCapable;
                Instance["ResourceClass"] = ResourceClass;
                Instance["RestartAction"] = (uint)RestartAction;
                Instance["RestartPeriod"] = RestartPeriod;
                Instance["RestartThreshold"] = RestartThreshold;
                Instance["RetryPeriodOnFailure"] = RetryPeriodOnFailure;
                Instance["SeparateMonitor"] = SeparateMonitor;
                Instance["Subclass"] = Subclass;
                // The type name written back is rebuilt from WindowsType together with the Type
                // string.
                Instance["Type"] = ResourceTypeNamesConstants.ConvertToResourcetypeName(WindowsType, Type);
                // Assignments above change only the local copy of the object; nothing reaches the
                // cluster until Put runs.
                var opt = new PutOptions {Type = PutType.UpdateOnly};
                // A single Put commits every assigned property at once, so a failure here leaves
                // the cluster-side resource as it was before the call.
                Instance.Put(opt);
            }
            catch (COMException ex)
            {
                // This one COM error code is swallowed and treated as a finished save; every other
                // COM error is rethrown.
                if (ex.ErrorCode == -2147019872)
                    return;
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }
        /// <summary>
        /// Releases PrivateProperties first, then the WMI object it was built from.
        /// </summary>
        public void Dispose()
        {
            if (PrivateProperties != null)
                PrivateProperties.Dispose();
            if(Instance != null)
                Instance.Dispose();
        }
    }
}
